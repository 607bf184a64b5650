/*
 * A page item that adds a serialized long date to the fields of PageItem.
 */
using System.Runtime.Serialization;

namespace BELMEZA.NorriLor.Engine.Book
{
    [DataContract]
    public class PageItemMonth : PageItem
    {
        [DataMember]
        public long date { get; set; }

    }
}
