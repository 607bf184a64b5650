using System.Collections.Generic;
using BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Engine.Book
{
    /// <summary>
    /// One book of the baby book: the entries of one quarter laid out on pages.
    /// </summary>
    public class Book
    {
        public List<Page> pageList { get; set; }
        /// <summary>
        /// FileData JSON of the cover photo, or null when the book has no photo.
        /// </summary>
        public string cover { get; set; }
        /// <summary>
        /// Time of the cover's entry, which names the photo folder the cover is in.
        /// </summary>
        public long coverDate { get; set; }
        public List<Activity> activityList { get; set; }
        public int pageCount { get; set; }
        public int activityCount { get; set; }
        /// <summary>
        /// Times of the book's first and last entries.
        /// </summary>
        public long beginTime { get; set; }
        public long endTime { get; set; }
    }

    public enum PageItemType
    {
        PageItemTypeMonth = PageItem.PageTypeMonth,
        PageItemTypeAct = PageItem.PageTypeActivity
    }

    /// <summary>
    /// Comment.type: a text, or a file (a voice comment) whose text is FileData JSON.
    /// </summary>
    public enum CommentType
    {
        Text = Comment.TypeText,
        File = Comment.TypeVoice
    }

    public class EmojiConvert
    {
        /// <summary>
        /// Makes the text of an entry or a comment ready for the page: HTML-encoded, line breaks
        /// as &lt;br/&gt;. Emoji stay as the characters they are.
        /// </summary>
        public static string TransToImgEmoji(string text)
        {
            if (text == null)
                return null;
            return System.Web.HttpUtility.HtmlEncode(text).Replace("\r\n", "\n").Replace("\n", "<br/>");
        }
    }
}
