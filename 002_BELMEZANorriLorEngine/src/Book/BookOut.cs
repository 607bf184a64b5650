/*
 * Writes a book out as JavaScript statements that fill a `$.bookData` object. The book itself goes
 * first, then its pages, then its activities. Media references in the cover, activity items and
 * file comments are passed through `ConvertFileData` with a path under the photo folder. Emoji in
 * activity descriptions and text comments are converted to image form. Every `WriteData` call adds
 * a piece of script, so the order of calls fixes the order of the output.
 */
using BELMEZA.NorriLor.Base;
using BELMEZA.NorriLor.Database;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;

namespace BELMEZA.NorriLor.Engine.Book
{
    public class BookOut : HTMLOut
    {

        public void OutBook(Book book)
        {
            List<Page> pageList = book.pageList;
            string cover = book.cover;
            List<Activity> actiList = book.activityList;

            string path;
            // The cover's files sit under the photo path in a subfolder picked from the cover
            // date, or straight in the photo path when no subfolder is returned.
            string folder = Utils.GetSaveFolder(book.coverDate);
            if (folder != null)
            {
                path = _photoPath + '/' + folder;
            } 
            else
            {
                path = _photoPath;
            }

             
            // The page count is read before the lists are detached. Nulling the lists keeps their
            // contents out of the book's JSON, and they are put back afterwards because the page
            // and activity output reads them from the book.
            book.pageCount = pageList.Count;
            book.pageList = null;
            book.activityList = null;
            // The converted cover goes only into the serialized copy. The original cover string is
            // restored once serialization is done.
            book.cover = ConvertFileData(path, book.cover, null);
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Raising `MaxJsonLength` to `Int32.MaxValue` stops the serializer's length limit from
            // rejecting a large book.
            serializer.MaxJsonLength = Int32.MaxValue;
            WriteData("$.bookData.book=" + serializer.Serialize(book));

            book.pageList = pageList;
            book.cover = cover;
            book.activityList = actiList;

            OutPageData(book.pageList);
            OutActivity(book.activityList);

        }

        /// <summary>
        /// Declares an array variable and attaches it to `$.bookData.actiList` before filling it,
        /// then writes one `a[index]=` assignment per activity. Each activity is changed in place
        /// before it is serialized, so the caller's objects keep the converted text and file data.
        /// </summary>
        private void OutActivity(List<Activity> actiList)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            serializer.MaxJsonLength = Int32.MaxValue;
            WriteData("var a = new Array();");
            WriteData("$.bookData.actiList=a;");
            int index = 0;
            foreach (Activity acti in actiList)
            {
                acti.des = EmojiConvert.TransToImgEmoji(acti.des);
                ConverActivityItemFileData(acti);
                ConverComment(acti);

                WriteData(string.Format("a[{0}]=", index));
                WriteData(serializer.Serialize(acti));
                index++;
            }
        }

        /// <summary>
        /// Comments are resolved against the same save folder as their activity. File comments have
        /// their text passed through `ConvertFileData`, text comments get their emoji converted,
        /// and any other type is left unchanged.
        /// </summary>
        private void ConverComment(Activity acti)
        {
            if (acti.commentList == null)
                return;

            String path;
            string folder = Utils.GetSaveFolder(acti);
            if (folder != null)
            {
                path = _photoPath + '/' + folder;
            }
            else
            {
                path = _photoPath;
            }

            foreach (Comment comment in acti.commentList)
            {
                // Null comments and comments with no type are skipped, not treated as errors.
                if (comment == null || comment.type == null)
                    continue;

                if (comment.type == (int)CommentType.File)
                {
                    comment.text = ConvertFileData(path, comment.text, null);
                }
                else if (comment.type == (int)CommentType.Text)
                {
                    comment.text = EmojiConvert.TransToImgEmoji(comment.text);
                }
            }
        }

        /// <summary>
        /// Items whose type is audio, video or image have their data converted against the
        /// activity's save folder. All other item types keep their data unchanged.
        /// </summary>
        private void ConverActivityItemFileData(Activity acti)
        {
            String path;
            string folder = Utils.GetSaveFolder(acti);
            if (folder != null)
            {
                path = _photoPath + '/' + folder;
            } 
            else
            {
                path = _photoPath;
            }

            // The folder is worked out before this check, so an activity without items only costs
            // that lookup.
            if (acti.itemList == null) 
                return;
            foreach (ActivityItem item in acti.itemList)
            {
                if (item.type != null && IsFileItem(item.type.Value))
                {
                    item.data = ConvertFileData(path, item.data, null);
                }
            }
        }

        private bool IsFileItem(int itemType)
        {
            if (itemType == (int)ActivityItemType.Audio ||
                itemType == (int)ActivityItemType.Video||
                itemType == (int)ActivityItemType.Image)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each page is written as `p[index]={"itemList":[...]}`. Inside it, the item JSON is built
        /// by hand from the separately serialized items.
        /// </summary>
        private void OutPageData(List<Page> pageList)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            serializer.MaxJsonLength = Int32.MaxValue;
            WriteData("var p = new Array();");
            WriteData("$.bookData.book.pageList=p;");

            int index = 0;
            foreach (Page page in pageList)
            {
                // A page with no item list is skipped without advancing the index. For example,
                // with pages [no items, items], the second page becomes `p[0]`.
                if (page.itemList == null)
                    continue;
               
                // The doubled braces escape literal braces in the format string, so this writes
                // `p[0]={"itemList":[` for index 0.
                WriteData(String.Format("p[{0}]={{\"itemList\":[", index));
                Boolean first = true;
                foreach (PageItem item in page.itemList)
                {
                    // Every item after the first gets a comma before it.
                    if (!first)
                        WriteData(",");
                    // Only activity and month items produce JSON. Any other type writes nothing.
                    switch (item.type)
                    {
                        case (int)PageItemType.PageItemTypeAct:
                            WriteData(serializer.Serialize((PageItemActivity)item));
                            break;
                        case (int)PageItemType.PageItemTypeMonth:
                            WriteData(serializer.Serialize((PageItemMonth)item));
                            break;
                    }
                    first = false;
                }
                WriteData("]}"); 
                index++;
            }

        }
        
    }

    /// <summary>
    /// Data-contract serialization includes only the members marked `DataMember`. The constants
    /// give the values used for the block's type.
    /// </summary>
    [DataContract]
    public class ActivityItemBlock
    {
        public const int BlockTypePhoto = 0;
        public const int BlockTypeVideo = 1;
        public const int BlockTypeAudio = 2;
        public const int BlockTypeGrowth = 3;
        public const int BlockTypeWlecome = 4;
        public const int BlockTypeLocation = 5;
        public const int BlockTypeText = 6;
        public const int BlockTypeFirstTime = 7;
        public const int BlockTypeHead = 8;
        public const int BlockTypePreweight = 9;
        
        [DataMember]
        public int h
        {
            get;
            set;
        }

        [DataMember]
        public List<long> itemIds
        {
            get;
            set;
        }

        [DataMember]
        public int type
        {
            get;
            set;
        }

        [DataMember]
        public string data
        {
            get;
            set;
        }

        public ActivityItemBlock(int type)
        {
            this.type = type;
        
        }
        /// <summary>
        /// The ID list is created on the first add. Order is kept and duplicate IDs are not
        /// filtered.
        /// </summary>
        public void AddActivityItem(long itemid) 
        {
            if (itemIds == null) {
                itemIds = new List<long>();
            }
            itemIds.Add(itemid);
        }
    }
}
