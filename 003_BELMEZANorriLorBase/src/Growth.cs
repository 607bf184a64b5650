/*
 * Holds weight and height measurements taken at recordTime, linked to a baby by bid and to an
 * activity by actid; GrowthDataListRes returns a list of them on top of CommonRes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BELMEZA.NorriLor.Base
{
    [DataContract]
    public class GrowthData
    {
        [DataMember]
        public long? id;

        [DataMember]
        public long? bid;

        [DataMember]
        public long? actid;

        [DataMember]
        public long? recordTime;

        [DataMember]
        public int? weight;

        [DataMember]
        public int? height;
    }

    [DataContract]
    public class GrowthDataListRes : CommonRes
    {
        [DataMember]
        public List<GrowthData> list;
    }

}
