/*
 * Stacks the sorted entries onto pages by estimating each entry's height in pixels from its text
 * length, photos, video and audio items and comments. The book, page and vertical position live in
 * fields between DoLayout calls. A change of quarter opens a new book, and a change of month
 * places a month header. CleanEmptyPage must run after the last DoLayout, as only it sets
 * pageCount.
 */
using System;
using System.Collections.Generic;
using BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Engine.Book
{
    /// <summary>
    /// Lays the entries out in books, one book a quarter, on pages of a fixed size. DoLayout is
    /// called once an entry in the order CreateBook sorts them: newest quarter first, oldest day
    /// first within a quarter.
    /// </summary>
    public class BookMaker
    {
        public const int PageWidth = 600;
        public const int PageHeight = 800;
        public const int MonthHeight = 40;
        public const int TextLineHeight = 20;
        public const int TextLineChars = 30;
        public const int PhotoSize = 190;
        public const int PhotosPerRow = 3;
        public const int VideoHeight = 240;
        public const int AudioHeight = 40;
        public const int CommentHeight = 20;

        private readonly List<Book> _bookList = new List<Book>();
        private Book _book;
        private Page _page;
        private int _pageTop;
        /// <summary>
        /// -1 means no entry seen yet, so the first entry always opens a book; _month also returns
        /// to -1 with each new book, so every book starts with a month header.
        /// </summary>
        private int _quarter = -1;
        private int _month = -1;

        public BabyData BabyData { get; set; }

        public List<Book> BookList
        {
            get { return _bookList; }
        }

        public void DoLayout(Activity acti)
        {
            // An entry with no time counts as time 0, the epoch, and is laid out in the first
            // quarter of 1970.
            long time = acti.actiTime.HasValue ? acti.actiTime.Value : 0;
            DateTime date = Utils.UNIXTimeToDateTime(time);
            // Quarter number counted from year 0, e.g. May 2023 gives 2023 * 4 + (5 - 1) / 3 =
            // 8092 + 1 = 8093.
            int quarter = date.Year * 4 + (date.Month - 1) / 3;
            if (_book == null || quarter != _quarter)
            {
                // coverDate starts as the book's first entry time and changes only if a photo
                // becomes the cover.
                _book = new Book { pageList = new List<Page>(), activityList = new List<Activity>(), beginTime = time, coverDate = time };
                _bookList.Add(_book);
                _quarter = quarter;
                _month = -1;
                NewPage();
            }
            _book.activityList.Add(acti);
            _book.activityCount = _book.activityList.Count;
            _book.endTime = time;

            if (date.Month != _month)
            {
                _month = date.Month;
                Place(new PageItemMonth { type = PageItem.PageTypeMonth, date = time, h = MonthHeight });
            }

            PageItemActivity item = new PageItemActivity { type = PageItem.PageTypeActivity, actid = acti.actid ?? 0 };
            int height = 0;
            // Rough wrap estimate: 45 characters give 45 / 30 + 1 = 2 lines, so 40 pixels.
            if (!string.IsNullOrEmpty(acti.des))
                height += AddBlock(item, new ActivityItemBlock(ActivityItemBlock.BlockTypeText), TextLineHeight * (acti.des.Length / TextLineChars + 1));

            ActivityItemBlock photos = null;
            if (acti.itemList != null)
            {
                foreach (ActivityItem ai in acti.itemList)
                {
                    // Null items and items with no type are skipped; types other than image, video
                    // and audio add no block and no height.
                    if (ai == null || !ai.type.HasValue)
                        continue;
                    long itemid = ai.itemid ?? 0;
                    if (ai.type.Value == (int)ActivityItemType.Image)
                    {
                        if (photos == null)
                            photos = new ActivityItemBlock(ActivityItemBlock.BlockTypePhoto);
                        photos.AddActivityItem(itemid);
                        // The first photo with data anywhere in the book becomes the cover, and
                        // later entries never replace it.
                        if (_book.cover == null && !string.IsNullOrEmpty(ai.data))
                        {
                            _book.cover = ai.data;
                            _book.coverDate = time;
                        }
                    }
                    else if (ai.type.Value == (int)ActivityItemType.Video || ai.type.Value == (int)ActivityItemType.Audio)
                    {
                        bool video = ai.type.Value == (int)ActivityItemType.Video;
                        // Each video or audio item gets a block of its own, placed before the
                        // photos whatever their order in the list.
                        ActivityItemBlock block = new ActivityItemBlock(video ? ActivityItemBlock.BlockTypeVideo : ActivityItemBlock.BlockTypeAudio);
                        block.AddActivityItem(itemid);
                        height += AddBlock(item, block, video ? VideoHeight : AudioHeight);
                    }
                }
            }
            // All photos of the entry share one grid block placed last; rows round up, so 4 photos
            // make (4 + 2) / 3 = 2 rows, 380 pixels.
            if (photos != null)
                height += AddBlock(item, photos, PhotoSize * ((photos.itemIds.Count + PhotosPerRow - 1) / PhotosPerRow));
            // Comments only add height; they get no block of their own.
            if (acti.commentList != null)
                height += CommentHeight * acti.commentList.Count;
            item.h = height;
            Place(item);
        }

        /// <summary>
        /// Drops the pages that got no item, and books left with no page.
        /// </summary>
        public void CleanEmptyPage()
        {
            foreach (Book book in _bookList)
                book.pageList.RemoveAll(p => p.itemList == null || p.itemList.Count == 0);
            _bookList.RemoveAll(b => b.pageList.Count == 0);
            foreach (Book book in _bookList)
                book.pageCount = book.pageList.Count;
        }

        private static int AddBlock(PageItemActivity item, ActivityItemBlock block, int height)
        {
            block.h = height;
            item.AddBlock(block);
            return height;
        }

        private void NewPage()
        {
            _page = new Page();
            _book.pageList.Add(_page);
            _pageTop = 0;
        }

        /// <summary>
        /// Puts the item under the last one on the page, or on a new page when it does not fit;
        /// an item taller than a page gets a page of its own.
        /// </summary>
        private void Place(PageItem item)
        {
            // An item that ends exactly at 800 stays on the page; only a strict overflow opens a
            // new one.
            if (_pageTop > 0 && _pageTop + item.h > PageHeight)
                NewPage();
            item.l = 0;
            item.t = _pageTop;
            item.w = PageWidth;
            _page.AddPageItem(item);
            _pageTop += item.h;
        }
    }
}
