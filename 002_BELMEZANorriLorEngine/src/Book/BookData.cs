/*
 * Data-contract types for book pages. PageItem carries a type code and four integer members.
 * PageItemActivity adds an actid and a list of ActivityItemBlock. Section holds a date and a start
 * value. Only members marked [DataMember] are read and written by the serializer.
 */
using System;
using System.Collections.Generic;
using BELMEZA.NorriLor.Base;
using System.Runtime.Serialization;

namespace BELMEZA.NorriLor.Engine.Book
{
    [DataContract]
    public class PageItem
    {
        /// <summary>
        /// Values meant for the type member; nothing in these classes sets type, so the code that
        /// builds a page must choose the value.
        /// </summary>
        public const int PageTypeMonth = 1;
        public const int PageTypeActivity = 2;
        [DataMember]
        public Int32 type { get; set; }
        [DataMember]
        public Int32 l { get; set; }
        [DataMember]
        public Int32 t { get; set; }
        [DataMember]
        public Int32 w { get; set; }
        [DataMember]
        public Int32 h { get; set; }
    }

    [DataContract]
    public class PageItemActivity : PageItem
    {
        [DataMember]
        public long actid { get; set; }
        [DataMember]
        public List<ActivityItemBlock> blocks { get; set; }
        #region 方法
        /// <summary>
        /// Creates the list on first use, so a page whose blocks came back null, e.g. after
        /// deserialising data without that member, can still be added to.
        /// </summary>
        public void AddBlock(ActivityItemBlock block)
        {
            if (blocks == null)
                blocks = new List<ActivityItemBlock>();
            blocks.Add(block);
        }
        #endregion
    }

    [DataContract]
    public class Section
    {
        [DataMember]
        public long date { get; set; }
        [DataMember]
        public Int32 start { get; set; }
    }
}
