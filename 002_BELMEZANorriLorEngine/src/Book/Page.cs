/*
 * Collects the items of one picture-book page; itemList stays null until the first AddPageItem
 * creates it.
 */
using System.Collections.Generic;

namespace BELMEZA.NorriLor.Engine.Book
{
	/// <summary>
	/// 绘本分页内容
	/// </summary>
	public class Page
	{
		public List<PageItem> itemList { get; set; }
		public void AddPageItem(PageItem item)
		{
			if (itemList == null)
			{
				itemList = new List<PageItem>();
			}
			itemList.Add(item);
		}
	}
}
