namespace BELMEZA.NorriLor.Engine
{
    /// <summary>
    /// Holds the stored key and the keys for each picture and preview size.
    /// </summary>
    internal class DownloadKey
    {
        internal string key;//path
        internal string thumbnail1;//缩略图
        internal string thumbnail2;//缩略图
        internal string preview;//预览
        internal string previewUrl;//预览原图
    }
}
