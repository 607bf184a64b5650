/*
 * Carries vaccination records for a baby, linked by bid, each with a vaccine id, status, date and
 * info text; BabyVaccineListRes returns them as a list on top of CommonRes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BELMEZA.NorriLor.Base
{
    [DataContract]
    public class BabyVaccineItem
    {
        [DataMember]
        public long? id;

        [DataMember]
        public long? bid;

        [DataMember]
        public int? vaccId;

        [DataMember]
        public int? status;

        [DataMember]
        public long? vaccDate;

        [DataMember]
        public string vaccInfo;
    }

    [DataContract]
    public class BabyVaccineListRes : CommonRes
    {
        [DataMember]
        public List<BabyVaccineItem> list;
    }

}
