/*
 * Writes a list of books into the page being built, as JavaScript that fills $.bookData.bookList.
 * Each book is changed in place for serialization: its page list is dropped, its counts are set
 * and its cover is replaced by converted file JSON. It then gets back its pages and cover.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Web.Script.Serialization;

using BTDB = BELMEZA.NorriLor.Database;
using BTBase = BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Engine.Book
{
	public class BookShelfOut : HTMLOut
	{
        /// <summary>
        /// Emits bookCount first, then each book as b[i]. i advances even when a book fails, so the
        /// indexes of b match bookList; a failed book writes nothing.
        /// </summary>
        public void OutBookList(List<Book> bookList)
        {
            WriteData("var b = new Array();");
            WriteData("$.bookData.bookList=b;");
            WriteData(string.Format("$.bookData.bookCount={0};", bookList.Count));
            int i = 0;
            foreach (Book book in bookList)
            {
                List<Page> pageList = book.pageList;
                string cover = book.cover;
                List<BTBase.Activity> activityList = book.activityList;

                // The cover is looked up under a folder derived from the cover date when one
                // exists, else directly under the photo path.
                string folder = Utils.GetSaveFolder(book.coverDate);
                string photoPath = null;
                if (folder != null)
                {
                    photoPath = this._photoPath + "/" + folder;
                }
                else
                {
                    photoPath = this._photoPath;
                }
                JavaScriptSerializer jss = new JavaScriptSerializer();
                jss.MaxJsonLength = int.MaxValue;
                try
                {
                    book.pageCount = pageList.Count;
                    // Nulling pageList keeps the pages out of the JSON; only pageCount is emitted.
                    book.pageList = null;
                    book.activityList = activityList;
                    book.activityCount = activityList.Count;
                    book.cover = this.ConvertFileData(photoPath, book.cover, null);
                    WriteData(string.Format("b[{0}]=", i) + jss.Serialize(book));
                }
                catch (Exception ex)
                {
                    Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), ex);
                }
                // Restored outside the try so the caller's book keeps its pages and cover even
                // when serialization fails.
                book.pageList = pageList;
                book.cover = cover;
                i++;
            }
        }
	}
}
