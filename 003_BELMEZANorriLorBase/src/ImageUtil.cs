/*
 * Loads, scales, crops, rotates and re-encodes images with System.Drawing, and writes multi-size
 * icon files. CopyPhoto and LoadFitOutImage read the EXIF orientation through GetExifOrientation
 * and swap the target box for quarter-turn orientations. They then scale with ResizeToFitIn or
 * ResizeToFitOut and turn the pixels upright with Rotate. CopyPhoto also resets the tag through
 * SetExifOrientation and saves through Save and GetEncoderInfo. ResizeToFitOut covers the target
 * and trims the overflow with Crop, and ImageToIcon builds its frames from it. All methods are
 * static and share no state, and every returned Image belongs to the caller, who must dispose it.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace BELMEZA.NorriLor.Base
{
    /// <summary>
    /// 图像工具类
    /// </summary>
    public class ImageUtil
    {  
        /// <summary>
        /// 取得某一特定格式的编码器
        /// </summary>
        /// <param name="format">指定格式</param>
        /// <returns>编码器信息对象</returns>
        public static ImageCodecInfo GetEncoderInfo(ImageFormat format)
        {
            // SingleOrDefault returns null when no installed encoder matches the format's Guid,
            // and throws if more than one does.
            return ImageCodecInfo.GetImageEncoders()
                .SingleOrDefault(c => c.FormatID == format.Guid); 
        }

        /// <summary>
        /// 保存图像文件
        /// </summary>
        /// <param name="image">待保存的图像对象</param>
        /// <param name="path">文件存放路径</param>
        /// <param name="quality">图像质量</param>
        /// <param name="format">文件格式</param>
        public static void Save(Image image, string path, int quality, ImageFormat format)
        { 
            ImageCodecInfo encoder = GetEncoderInfo(format);
            // 质量设置
            EncoderParameter encoderParameter = new EncoderParameter(
                System.Drawing.Imaging.Encoder.Quality, (long)quality);
            // One parameter slot holds the quality value; JPEG encoders read it on a 0 to 100
            // scale, and CopyPhoto passes 90.
            EncoderParameters encoderParameters = new EncoderParameters(1);
            encoderParameters.Param[0] = encoderParameter;
            // 保存
            image.Save(path, encoder, encoderParameters);
        }

        /// <summary>
        /// 裁剪图片
        /// </summary>
        /// <param name="img">原始图像对象</param>
        /// <param name="cropArea">裁剪区域矩形</param>
        /// <returns>生成图像</returns>
        public static Image Crop(Image img, Rectangle cropArea)
        {
            // Copying into a new Bitmap first lets Clone work on any Image, not only a Bitmap. The
            // copy is disposed here, and Clone throws if cropArea falls outside the bitmap.
            using (Bitmap bmpImg = new Bitmap(img))
            {
                Bitmap bmpCrop = bmpImg.Clone(cropArea, bmpImg.PixelFormat);
                // The caller owns and must dispose the returned bitmap; the input img is left
                // untouched.
                return bmpCrop;
            }
        }

        /// <summary>
        /// 等比裁剪适应某一特定尺寸, 
        /// </summary>
        /// <param name="image">原始图像</param>
        /// <param name="size">待适应尺寸</param>
        /// <returns>适应图像</returns>
        public static Image ResizeToFitIn(Image image, Size size)
        {
            // A null image or a non-positive box returns null instead of throwing, and callers
            // treat null as failure.
            if (image == null || size.Width <= 0 || size.Height <= 0)
            {
                return null;
            }

            int nWidth = image.Width;
            int nHeight = image.Height;
            float nWRate = (float)size.Width / nWidth;
            float nHRate = (float)size.Height / nHeight;
            // The smaller ratio makes the whole image fit inside the box, so one side matches and
            // the other is shorter; 4000x3000 into 800x800 gives ratios 0.2 and about 0.267, scale
            // 0.2, result 800x600.
            float nRate = Math.Min(nWRate, nHRate);

            // Truncation can leave a side one pixel short of the box, and a very thin image can
            // truncate to 0, which makes the Bitmap constructor throw. A source smaller than the
            // box is enlarged, which is why CopyPhoto calls this only when the image exceeds its
            // limit.
            int nNWidth = (int)(nWidth * nRate);
            int nNHeight = (int)(nHeight * nRate);

            // The source pixel format is kept, except that an indexed one becomes 32-bit ARGB,
            // because Graphics.FromImage cannot draw on an indexed bitmap.
            Image retImg = new Bitmap(nNWidth, nNHeight, (image.PixelFormat & PixelFormat.Indexed) != 0 ? PixelFormat.Format32bppArgb : image.PixelFormat);
            using (Graphics g = Graphics.FromImage(retImg))
            {
		        // Bicubic interpolation and high-quality compositing trade speed for smoother
		        // scaling.
		        g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

                g.DrawImage(image, 0, 0, nNWidth, nNHeight);
            }
            // The source image is not disposed here; the caller keeps ownership of both images.
            return retImg;
        }

        /// <summary>
        /// Abort callback required by GetThumbnailImage; returning false never cancels the
        /// thumbnail.
        /// </summary>
        public static bool ThumbnailCallback()
        {
            return false;
        }

        /// <summary>
        /// 等比裁剪适应某一特定尺寸, 
        /// </summary>
        /// <param name="image">原始图像</param>
        /// <param name="size">待适应尺寸</param>
        /// <returns>适应图像</returns>
        public static Image ResizeToFitOut(Image image, Size size)
        {
            if (image == null || size.Width <= 0 || size.Height <= 0)
            {
                return null;
            }

            Image srcImg = null;
            Image thumb = null; // 缩略图
            // The embedded thumbnail is only considered for small targets of at most 160 on both
            // sides, where a small source can still cover the box.
            if (size.Width <= 160 && size.Height <= 160)
            {
                // Any exception is swallowed so the method falls back to the full image; a missing
                // property, for instance, makes GetPropertyItem throw.
                try
                {
                    // 尝试使用Exif中的缩略图，获取速度更快,若不能满足，仍然使用原图
                    PropertyItem item = image.GetPropertyItem(0x501B);
                    if (item != null)
                    {
                        Image.GetThumbnailImageAbort callback = new Image.GetThumbnailImageAbort(ThumbnailCallback);
                        thumb = image.GetThumbnailImage(0, 0, callback, (IntPtr)0);
                        if (thumb != null)
                        {
                            // The thumbnail is kept only if it covers the target in both
                            // directions; a smaller one would need upscaling, so it is disposed
                            // and the full image is used.
                            if (thumb.Width >= size.Width && thumb.Height >= size.Height)
                            {
                                srcImg = thumb;
                            }
                            else
                            {
                                thumb.Dispose();
                                thumb = null;
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }

            if (srcImg == null)
            {
                srcImg = image;
            }

            int nWidth = srcImg.Width;
            int nHeight = srcImg.Height;
            float nWRate = (float)size.Width / nWidth;
            float nHRate = (float)size.Height / nHeight;
            // 此次算法会引起整体图片的模糊，因为转整型的偏差会引导按比例缩放不准确，引起所有的插补。所以专门针对640*480文件上传作处理
            float nRate = Math.Max(nWRate, nHRate);
            // 原先的时候未作float的处理，这样的话，乘以缩放比反而会得到缩放后图片的变小。所以只有+2了
            int nNWidth = (int)(nWidth * nRate + 2f);
            // The larger ratio makes the image cover the box, and the extra 2 pixels keep float
            // truncation from leaving a side short, so both sides end up slightly larger than the
            // target.
            int nNHeight = (int)(nHeight * nRate + 2f);

            Image retImg = new Bitmap(nNWidth, nNHeight, (srcImg.PixelFormat & PixelFormat.Indexed) != 0 ? PixelFormat.Format32bppArgb : srcImg.PixelFormat);

            using (Graphics g = Graphics.FromImage(retImg))
            {
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

                g.DrawImage(srcImg, 0, 0, nNWidth, nNHeight);
            }

            // The thumbnail was only a drawing source, so it is released once drawn; the caller's
            // image is never disposed here.
            if (thumb != null)
            {
                thumb.Dispose();
                thumb = null;
            }

            // Overflow is cut away around the centre: 400x200 into 100x100 scales by 0.5 to
            // 202x102 and is cropped at (51, 1) to exactly 100x100. The uncropped bitmap is
            // disposed once Crop has copied it.
            if ((nNWidth != size.Width) || (nNHeight != size.Height))
            {
                Rectangle rc = new Rectangle((nNWidth - size.Width) / 2, (nNHeight - size.Height) / 2, size.Width, size.Height);
                Image newImg = Crop(retImg, rc);
                retImg.Dispose();
                return newImg;
            }

            return retImg;
        }

        /// <summary>
        /// Loads the file, delegates to the Image overload and disposes the image; any load failure
        /// is logged and reported as false.
        /// </summary>
        public static bool ImageToIcon(string fileImage, string fileIcon)
        {
            bool bRet = false;
            try
            {
                using (Image imgSrc = Image.FromFile(fileImage))
                {
                    bRet = ImageToIcon(imgSrc, fileIcon);
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine("{0} Exception caught.", e);
            }
            return bRet;
        }

        /// <summary>
        /// Renders the image into square 16, 32, 48 and 64 pixel PNG frames with ResizeToFitOut,
        /// then writes them as an ICO file. The file holds a 6-byte header, one 16-byte directory
        /// entry per frame, then the PNG data.
        /// </summary>
        public static bool ImageToIcon(Image image, string fileIcon)
        {
            int nCountRet = 0;
            int[] arrIconSize = { 16, 32, 48, 64 };
            // A slot stays null when its size failed, and nCountRet counts only filled slots, so
            // the header and the directory both skip failed sizes.
            MemoryStream[] arrMS = new MemoryStream[arrIconSize.Length];
            Image imgDst = null;
            for (int i = 0; i < arrIconSize.Length; i++)
            {
                try
                {
                    imgDst = null;

                    imgDst = ResizeToFitOut(image, new Size(arrIconSize[i], arrIconSize[i]));
                    if (imgDst != null)
                    {
                        arrMS[i] = new MemoryStream();
                        imgDst.Save(arrMS[i], ImageFormat.Png);
                        nCountRet++;
                    }
                }
                catch (System.Exception e)
                {
                    arrMS[i] = null;
                    Console.WriteLine("{0} Exception caught.", e);
                }
                finally
                {
                    // The resized image is disposed after each size whether or not saving
                    // succeeded; only the PNG bytes in the stream are kept.
                    if (imgDst != null)
                    {
                        imgDst.Dispose();
                        imgDst = null;
                    }
                }
            }

            // With no frame produced, no file is created and false is returned.
            if (nCountRet == 0)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                using (FileStream fs = new FileStream(fileIcon, FileMode.Create))
                using (BinaryWriter writer = new BinaryWriter(fs))
                {
                    // 文件头：保留、类型、图像数量
                    writer.Write((byte)0);
                    // Two zero bytes form the reserved word; type 1 then marks an icon, and the
                    // count gives the number of frames.
                    writer.Write((byte)0);
                    writer.Write((short)1);
                    writer.Write((short)nCountRet);

                    // 目录项
                    int nOffset = 6 + nCountRet * 16;
                    // Image data begins right after the header and directory, so with all four
                    // frames the first offset is 6 + 4*16 = 70, and each later offset adds the
                    // previous PNG length.
                    for (int i = 0; i < arrIconSize.Length; i++)
                    {
                        if (arrMS[i] != null)
                        {
                            // Width and height are single bytes, which holds for these sizes up to
                            // 64; colour count, reserved and planes are zero, and the bit depth is
                            // 32.
                            writer.Write((byte)arrIconSize[i]);
                            writer.Write((byte)arrIconSize[i]);
                            writer.Write((byte)0);
                            writer.Write((byte)0);
                            writer.Write((short)0);
                            writer.Write((short)32);
                            writer.Write((int)arrMS[i].Length);
                            writer.Write(nOffset);
                            nOffset += (int)arrMS[i].Length;
                        }
                    }

                    // 图像数据
                    for (int i = 0; i < arrIconSize.Length; i++)
                    {
                        // Data is written in the same slot order as the directory, so each offset
                        // points at its own frame.
                        if (arrMS[i] != null)
                        {
                            writer.Write(arrMS[i].ToArray());
                        }
                    }
                    writer.Flush();
                }
                bRet = true;
            }
            catch (System.Exception e)
            {
                Console.WriteLine("{0} Exception caught.", e);
            }

            // The streams are closed whether writing succeeded or not.
            for (int i = 0; i < arrIconSize.Length; i++)
            {
                if (arrMS[i] != null)
                {
                    arrMS[i].Close();
                    arrMS[i] = null;
                }
            }

            return bRet;
        }

        /// <summary>
        /// 复制照片
        /// </summary>
        /// <param name="src">源照片</param>
        /// <param name="dst">目标照片</param>
        /// <param name="size">尺寸</param>
        /// <returns>操作结果</returns>
        public static bool CopyPhoto(string src, string dst, Size size)
        {
            // An unreadable file is logged and gives false.
            Image imgSrc = null;
            try
            {
                imgSrc = Image.FromFile(src);
            }
            catch (System.Exception e)
            {
                Console.WriteLine("{0} Exception caught.", e);
                imgSrc = null;
            }

            if (imgSrc == null)
            {
                return false;
            }

            // RawFormat is kept so the result is saved in the same format as the source.
            ImageFormat format = imgSrc.RawFormat;
            // GIF files are copied byte for byte rather than re-encoded.
            if (format.Equals(ImageFormat.Gif))
            {
                bool bRet = false;
                try
                {
                    try
                    {
                        // copy file; 
                        System.IO.File.Copy(src, dst, true);
                        bRet = true;
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine("{0} Exception caught.", e);
                    }
                }
                finally
                {
                    imgSrc.Dispose();
                    imgSrc = null;
                }
                return bRet;
            }

            Orientations orientation = GetExifOrientation(imgSrc);

            Size sizeRst = new Size();
            // For orientations with a quarter turn (90, 270, transpose, transverse) the stored
            // pixels are sideways, so the limit is swapped before resizing and rotation turns it back.
            if (orientation == Orientations.Rotate90 ||
                orientation == Orientations.Rotate270 ||
                orientation == Orientations.Transpose ||
                orientation == Orientations.Transverse)
            {
                sizeRst.Width = size.Height;
                sizeRst.Height = size.Width;
            }
            else
            {
                sizeRst = size;

                // An upright image that already fits in the box is copied unchanged, so its bytes
                // and metadata are kept without re-encoding; orientation 0 comes from a tag
                // present with value 0.
                if (imgSrc.Width <= sizeRst.Width && imgSrc.Height <= sizeRst.Height)
                {
                    // no Rotate.
                    //
                    if ((short)orientation == 0 ||
                        orientation == Orientations.Normal)
                    {
                        bool bRet = false;
                        try
                        {
                            try
                            {
                                // copy file; 
                                File.Copy(src, dst, true);
                                bRet = true;
                            }
                            catch (System.Exception e)
                            {
                                Console.WriteLine("{0} Exception caught.", e);
                            }
                        }
                        finally
                        {
                            imgSrc.Dispose();
                            imgSrc = null;
                        }
                        return bRet;
                    }
                }
            }

            Image imgRst = null;
            // Only an image exceeding the possibly swapped box is shrunk; smaller ones that still
            // need rotating go straight to rotation.
            if (imgSrc.Width > sizeRst.Width || imgSrc.Height > sizeRst.Height)
            {
                try
                {
                    imgRst = ResizeToFitIn(imgSrc, sizeRst);
                }
                catch (System.Exception e)
                {
                    Console.WriteLine("{0} Exception caught.", e);
                    imgRst = null;
                }
                if (imgRst == null)
                {
                    imgSrc.Dispose();
                    imgSrc = null;
                    return false;
                }
                try
                {
                    // Metadata is carried over to the resized bitmap, and the copied orientation
                    // tag is what SetExifOrientation rewrites below; a copy failure is logged but
                    // does not stop the save.
                    CopyExif(imgSrc, imgRst);
                }
                catch (System.Exception e)
                {
                    Console.WriteLine("{0} Exception caught.", e);
                }
                imgSrc.Dispose();
                imgSrc = null;
            }
            else
            {
                // no Resize
                imgRst = imgSrc;
                // The source becomes the result, so nulling imgSrc hands ownership to imgRst, and
                // the finally below disposes it once.
                imgSrc = null;
            }

            // Rotate 
            Rotate(imgRst, (short)orientation);
            // After the pixels are turned upright, the tag is set to Normal so viewers do not
            // apply the rotation a second time; an image without the tag gets none.
            SetExifOrientation(imgRst, Orientations.Normal);

            bool bRet2 = false;
            try
            {
                try
                {
                    // The result is re-encoded at quality 90 in the source format; failures are
                    // logged and give false, and imgRst is disposed either way.
                    Save(imgRst, dst, 90, format);
                    bRet2 = true;
                }
                catch (System.Exception e)
                {
                    Console.WriteLine("{0} Exception caught.", e);
                }
            }
            finally
            {
                imgRst.Dispose();
                imgRst = null;
            }

            return bRet2;
        }

        /// <summary>
        /// Loads a file and returns an upright image that exactly covers size, cropped around the
        /// centre; GIFs are returned as loaded, unscaled and unrotated. The caller owns the result,
        /// and null means loading or scaling failed.
        /// </summary>
        public static Image LoadFitOutImage(string path, Size size)
        {
            Image imgSrc = null;
            try
            {
                imgSrc = Image.FromFile(path);
            }
            catch (System.Exception e)
            {
                Console.WriteLine("{0} Exception caught.", e);
                imgSrc = null;
            }

            if (imgSrc == null)
            {
                return null;
            }

            ImageFormat format = imgSrc.RawFormat;
            if (format.Equals(ImageFormat.Gif))
            {
                return imgSrc;
            }

            Orientations orientation = GetExifOrientation(imgSrc);
            Size sizeRst = new Size();
            if (orientation == Orientations.Rotate90 ||
                orientation == Orientations.Rotate270 ||
                orientation == Orientations.Transpose ||
                orientation == Orientations.Transverse)
            {
                // Quarter-turn orientations swap the box so that, after Rotate, the result is
                // size.Width wide.
                sizeRst.Width = size.Height;
                sizeRst.Height = size.Width;
            }
            else
            {
                sizeRst = size;
            }

            Image imgRst = null;
            try
            {
                imgRst = ResizeToFitOut(imgSrc, sizeRst);
            }
            catch (System.Exception e)
            {
                Console.WriteLine("{0} Exception caught.", e);
                imgRst = null;
            }
            finally
            {
                // The loaded source is disposed whatever ResizeToFitOut did, since its result is a
                // separate bitmap.
                imgSrc.Dispose();
                imgSrc = null;
            }

            if (imgRst == null)
            {
                return null;
            }

            Rotate(imgRst, (short)orientation);
            return imgRst;
        }

        /// <summary>
        /// Applies the EXIF orientation to the pixels in place with RotateFlip; 0, 1 and values
        /// outside the enum leave the image unchanged. Quarter-turn cases swap the image's width
        /// and height.
        /// </summary>
        public static void Rotate(Image image, int orien)
        {
            switch ((Orientations)orien)
            {
                case Orientations.FlipHorizontal:
                    {
                        image.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    }
                    break;
                case Orientations.Rotate180:
                    {
                        image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    }
                    break;
                case Orientations.FlipVertical:
                    {
                        image.RotateFlip(RotateFlipType.Rotate180FlipX);
                    }
                    break;
                case Orientations.Transpose:
                    {
                        image.RotateFlip(RotateFlipType.Rotate90FlipX);
                    }
                    break;
                case Orientations.Rotate90:
                    {
                        image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    }
                    break;
                case Orientations.Transverse:
                    {
                        image.RotateFlip(RotateFlipType.Rotate270FlipX);
                    }
                    break;
                case Orientations.Rotate270:
                    {
                        image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Copies every property item, including orientation and date tags, from src onto dst; a
        /// missing image or property list does nothing.
        /// </summary>
        public static void CopyExif(Image src, Image dst)
        {
            if (src == null || dst == null || src.PropertyItems == null)
            {
                return;
            }

            foreach (PropertyItem pi in src.PropertyItems)
            {
                dst.SetPropertyItem(pi);
            }
        }

        public static Orientations GetExifOrientation(Image image)
        {
            // A missing tag makes GetPropertyItem throw, which leaves the default Normal.
            short nValue = (short)Orientations.Normal;
            try
            {
                PropertyItem item = image.GetPropertyItem(0x0112);
                if (item.Value.Length >= 2)
                {
                    // The first two bytes are read low byte first: bytes 6 and 0 give 6, which
                    // maps to Rotate90.
                    nValue = (short)((item.Value[1] << 8) | item.Value[0]);
                }
            }
            catch (System.Exception){
            }

            // A value outside 0 to 8 falls back to Normal; 0 itself is defined and returns
            // Undefined.
            if (!Enum.IsDefined(typeof(Orientations), nValue))
            {
                return Orientations.Normal;
            }

            // Round-tripping through the name yields the same member as a direct cast of nValue.
            return (Orientations)Enum.Parse(typeof(Orientations), Enum.GetName(typeof(Orientations), nValue));
        }

        public static void SetExifOrientation(Image image, Orientations orientation)
        {
            try
            {
                // Only an existing tag is rewritten: without one, GetPropertyItem throws and the
                // error is swallowed, so nothing is added.
                PropertyItem item = image.GetPropertyItem(0x0112);
                short nValue = (short)orientation;
                // The value is stored as two bytes, low byte first, matching how
                // GetExifOrientation reads it, and Len is updated to match.
                item.Value = new byte[] { (byte)(nValue & 0xff), (byte)((nValue & 0xff00) >> 8) };
                item.Len = item.Value.Length;
                image.SetPropertyItem(item);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// 获取照片时间，优先从EXIF中获取，获取不到时使用文件创建时间
        /// </summary>
        /// <param name="filePath">照片绝对路径</param>
        /// <returns>时间</returns>
        public static DateTime GetDateTime(string filePath)
        {
            DateTime dt = GetExifDateTime(filePath);
            // DateTime.MinValue marks that no EXIF time was found; if reading the creation time
            // also fails, MinValue is returned.
            if (dt == DateTime.MinValue)
            {
                try
                {
                    FileInfo fi = new FileInfo(filePath);
                    dt = fi.CreationTime;
                }
                catch (System.Exception e)
                {
                    Console.WriteLine("{0} Exception caught.", e);
                }
            }
            return dt;
        }

        public static DateTime GetExifDateTime(string filePath)
        {
          
            // Returns DateTime.MinValue when the file cannot be loaded; GIFs use the last write
            // time instead of EXIF.
            DateTime dt = DateTime.MinValue;
            Image imgSrc = null;
            try
            {
                imgSrc = Image.FromFile(filePath);
            }
            catch (System.Exception e)
            {
                Console.WriteLine("{0} Exception caught.", e);
                imgSrc = null;
            }

            if (imgSrc == null)
            {
                return DateTime.MinValue;
            }

            ImageFormat format = imgSrc.RawFormat;
            if (format.Equals(ImageFormat.Gif))
            {
                dt = System.IO.File.GetLastWriteTime(filePath);
            }
            else
            {
                dt = GetExifDateTime(imgSrc);
            }
            // The image is disposed before returning, so the file is not held open.
            imgSrc.Dispose();
            imgSrc = null;
            return dt;
        }

        public static DateTime GetExifDateTime(Image image)
        {
            // 首先尝试从 DataTimeOriginal 中获取，EXIF 
            DateTime dt = DateTime.MinValue;
            try
            {
                // The original capture tag is tried first; a missing tag or a malformed string
                // throws, is logged, and leaves dt at MinValue.
                PropertyItem item = image.GetPropertyItem(36867);
                string value = System.Text.Encoding.ASCII.GetString(item.Value);
                // EXIF strings end with a NUL that ParseExact would reject, so one trailing NUL is
                // removed.
                if (value.EndsWith("\0"))
                    value = value.Substring(0, value.Length - 1);
                dt = DateTime.ParseExact(
                    value,
                    "yyyy:MM:dd HH:mm:ss",
                    null,
                    System.Globalization.DateTimeStyles.AssumeLocal);
            }
            catch (System.Exception e)
            {
                Console.WriteLine("{0} Exception caught.", e);
            }

            // A successful first read is returned; otherwise the general date tag is tried, and
            // MinValue comes back if both fail.
            if (dt != DateTime.MinValue)
            {
                return dt;
            }

            // 尝试读取DataTime
            try
            {
                PropertyItem item = image.GetPropertyItem(0x0132);
                string value = System.Text.Encoding.ASCII.GetString(item.Value);
                if (value.EndsWith("\0"))
                    value = value.Substring(0, value.Length - 1);
                dt = DateTime.ParseExact(
                    value,
                    "yyyy:MM:dd HH:mm:ss",
                    null,
                    System.Globalization.DateTimeStyles.AssumeLocal);
            }
            catch (System.Exception e1)
            {
                Console.WriteLine("{0} Exception caught.", e1);
            }
            return dt;
        }

        /// <summary>
        /// Values follow the EXIF orientation tag, 1 to 8, with 0 for Undefined; the casts to and
        /// from short elsewhere rely on this short base type.
        /// </summary>
        public enum Orientations : short
        {
            Undefined = 0,
            Normal = 1,
            FlipHorizontal = 2,
            Rotate180 = 3,
            FlipVertical = 4,
            Transpose = 5,
            Rotate90 = 6,
            Transverse = 7,
            Rotate270 = 8
        }
    }
}
