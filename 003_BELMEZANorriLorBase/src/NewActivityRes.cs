/*
 * Returns one created or fetched Activity on top of CommonRes.
 */
using System.Runtime.Serialization;

namespace BELMEZA.NorriLor.Base
{
    [DataContract]
    public class NewActivityRes : CommonRes
    {
        [DataMember]
        public Activity acti;
    }
}
