/*
 * Checks how BookMaker lays activities out into quarterly books of pages, and how BookOut and
 * BookShelfOut write those books into an HTML template. Activities go to DoLayout one at a time,
 * and CleanEmptyPage is called after the last of them; BookList and its pages are read only after
 * that. The output test then passes the books through Start, the Out calls and Finish, in that
 * order. Both tests set up the engine through TestEngine.Init, and the "Engine" collection keeps
 * them from running in parallel with the other engine tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BELMEZA.NorriLor.Base;
using BELMEZA.NorriLor.Engine;
using BELMEZA.NorriLor.Engine.Book;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class BookTests
    {
        /// <summary>
        /// Activity times in Unix milliseconds, the unit Utils.GetSaveFolder reads in EngineTests.
        /// The first three fall in one quarter and Feb03 falls in a later one, which is why the
        /// layout makes two books.
        /// </summary>
        private const long Nov10 = 1762768800000, Nov20 = 1763632800000, Dec24 = 1766570400000, Feb03 = 1770112800000;

        public BookTests()
        {
            TestEngine.Init();
        }

        /// <summary>
        /// Builds an entry whose photos get item and file ids actid*10+i, so entry 1 with two
        /// photos has ids 10 and 11. The ids stay distinct only while photos is under 10. Farm 1
        /// and file type 1001 are the ones the output test maps to a URL and an extension.
        /// </summary>
        private static Activity Entry(long actid, long time, int photos, string des = "words")
        {
            var items = Enumerable.Range(0, photos).Select(i => new ActivityItem
            {
                itemid = actid * 10 + i, type = (int)ActivityItemType.Image,
                data = Json.ToJson(new FileData { fid = actid * 10 + i, secret = "s" + i, farm = 1, fileType = 1001 })
            }).ToList();
            return new Activity { actid = actid, actiTime = time, des = des, itemList = items };
        }

        [Fact]
        public void EachQuarterIsABookWithMonthHeadingsAndEntries()
        {
            var maker = new BookMaker();
            // CreateBook's order: newest quarter first, oldest day first within a quarter.
            foreach (Activity a in new[] { Entry(4, Feb03, 1), Entry(1, Nov10, 2), Entry(2, Nov20, 0), Entry(3, Dec24, 7) })
                maker.DoLayout(a);
            maker.CleanEmptyPage();

            // The feeding order does not decide the book order: entry 4 is fed first, and its
            // later quarter still comes out as book 0.
            Assert.Equal(2, maker.BookList.Count);
            Book first = maker.BookList[0], second = maker.BookList[1];
            Assert.Equal(new long?[] { 4 }, first.activityList.Select(a => a.actid));
            Assert.Equal(new long?[] { 1, 2, 3 }, second.activityList.Select(a => a.actid));
            Assert.Equal(Nov10, second.beginTime);
            Assert.Equal(Dec24, second.endTime);
            // The cover comes from the oldest entry's first photo: fid 10 is entry 1's item 0.
            Assert.Equal(Nov10, second.coverDate);
            Assert.Contains("\"fid\":10", second.cover);

            List<PageItem> items = second.pageList.SelectMany(p => p.itemList).ToList();
            // This reads as heading, entry, entry, heading, entry: one heading for each month,
            // each followed by that month's entries in time order. Entry 2 has no photos but still
            // gets an item.
            Assert.Equal(new[] { 1, 2, 2, 1, 2 }, items.Select(i => i.type));
            Assert.Equal(new long[] { 1, 2, 3 }, items.OfType<PageItemActivity>().Select(i => i.actid));
            var photos = items.OfType<PageItemActivity>().First().blocks.Single(b => b.type == ActivityItemBlock.BlockTypePhoto);
            Assert.Equal(new long[] { 10, 11 }, photos.itemIds);

            // Seven photos take three rows: the entry does not fit under the others and starts a page.
            Assert.Equal(2, second.pageList.Count);
            // Every page's item heights add up to no more than PageHeight, and the page that takes
            // entry 3 places it at offset 0.
            Assert.True(second.pageList.All(p => p.itemList.Sum(i => i.h) <= BookMaker.PageHeight));
            Assert.Equal(0, second.pageList[1].itemList[0].t);
        }

        [Fact]
        public void BookOutWritesTheTemplateAndTheBooksData()
        {
            using (var dir = new TempFolder())
            {
                string template = Path.Combine(dir.Path, "book.htl");
                File.WriteAllText(template, "<html><body><script>var jQuery = {};");
                var maker = new BookMaker { BabyData = new BabyData { bid = 1, nickName = "Lily" } };
                maker.DoLayout(Entry(1, Nov10, 1, "a <b> \"day\"\nout"));
                maker.CleanEmptyPage();

                string output = Path.Combine(dir.Path, "book0.html");
                using (var bookOut = new BookOut())
                {
                    // The same farm and file-type lists go to the writer and to FileUrlUtil's
                    // static fields; file type 1001 resolves to .jpg.
                    bookOut.FarmDataList = FileUrlUtil.FarmDataList = new List<FarmData> { new FarmData { id = 1, url = "https://farm" } };
                    bookOut.FileTypeList = FileUrlUtil.FileTypeList = new List<FileType> { new FileType { fileType = 1001, ext = ".jpg" } };
                    bookOut.PhotoPath = "../photos";
                    bookOut.ThumbnailPath = "./thumbnail";
                    bookOut.ThumbnailFullPath = dir.Path;
                    bookOut.Start(template, output);
                    bookOut.OutBabyData(maker.BabyData);
                    bookOut.OutBook(maker.BookList[0]);
                    bookOut.Finish();
                }
                string html = File.ReadAllText(output);
                Assert.StartsWith("<html><body><script>var jQuery = {};", html);
                Assert.Contains("\"nickName\":\"Lily\"", html);
                Assert.Contains("$.bookData.book.pageList=p;", html);
                // The photo path is built from PhotoPath, then the entry's month folder, then IMG_
                // followed by the file's secret and the type's extension.
                Assert.Contains("../photos/2025-11/IMG_s0.jpg", html);
                // The description's angle brackets come out escaped, so its markup never reaches
                // the page as a tag.
                Assert.Contains("lt;b", html);
                Assert.DoesNotContain("<b>", html);
                Assert.EndsWith("})(jQuery);\n//]]></script> </body></html>\n", html);

                // A book that fails to serialize leaves no dangling "b[1]=" in the shelf's script.
                Book broken = new Book { activityList = null, pageList = new List<Page>() };
                using (var shelf = new BookShelfOut { PhotoPath = "../photos", ThumbnailFullPath = dir.Path })
                {
                    shelf.Start(template, output);
                    shelf.OutBookList(new List<Book> { maker.BookList[0], broken });
                    shelf.Finish();
                }
                html = File.ReadAllText(output);
                Assert.Contains("b[0]={", html);
                Assert.DoesNotContain("b[1]", html);
            }
        }
    }
}
