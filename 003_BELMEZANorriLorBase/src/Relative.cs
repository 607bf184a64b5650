/*
 * Describes a person linked to a baby by bid, holding the user id, the inviter, a guardian flag,
 * relationship and right codes, contact fields, visit count and time, and an avatar.
 * RelativeListRes returns a list of these records on top of CommonRes. Every field is nullable, so
 * any member left unset stays null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BELMEZA.NorriLor.Base
{
    [DataContract]
    public class Relative
    {
        [DataMember]
        public long? id;

        [DataMember]
        public long? bid;

        [DataMember]
        public long? inviter;

        [DataMember]
        public long? uid;

        [DataMember]
        public bool? guardian;

        [DataMember]
        public int? relationship;

        [DataMember]
        public string phone;

        [DataMember]
        public string email;

        [DataMember]
        public string title;

        [DataMember]
        public string pwd;

        [DataMember]
        public long? visitTime;

        [DataMember]
        public int? visitNum;

        [DataMember]
        public string avatar;

        [DataMember]
        public int? right;

        [DataMember]
        public long? createTime;

    }

    [DataContract]
    public class RelativeListRes : CommonRes
    {
        [DataMember]
        public List<Relative> list;
    }
}
