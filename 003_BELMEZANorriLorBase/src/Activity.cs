/*
 * Declares data contracts whose [DataMember] fields define the serialized shape of activities,
 * their items and comments, and a list reply. An Activity owns lists of ActivityItem and Comment,
 * and ActivityListRes wraps a list of Activity on top of CommonRes. Most fields are nullable, so a
 * member left unset stays null instead of taking a default. The only logic is IsFirstTime, which
 * reads itemList against the item type constants declared on Activity.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BELMEZA.NorriLor.Base
{
    /// <summary>
    /// One entry of an activity, linked by actid; its type is compared with the Activity.ItemType
    /// constants, as IsFirstTime does.
    /// </summary>
    [DataContract]
    public class ActivityItem
    {
        [DataMember]
        public long? itemid;

        [DataMember]
        public long? actid;

        [DataMember]
        public int? type;

        [DataMember]
        public string des;

        [DataMember]
        public string data;

        [DataMember]
        public int? local;
    }

    [DataContract]
    public class Comment
    {
        /// <summary>
        /// These match Activity.CommentTypeText and CommentTypeVoice (0 and 1), so either set can
        /// be compared with the type field.
        /// </summary>
        public const int TypeText = 0;
        public const int TypeVoice = 1;

        [DataMember]
        public long? id;

        [DataMember]
        public long? actid;

        [DataMember]
        public long? owner;

        [DataMember]
        public long? createTime;

        [DataMember]
        public string text;

        [DataMember]
        public string ownerName;

        [DataMember]
        public int? type;

        [DataMember]
        public string replyto;

        [DataMember]
        public string replytoName;
    }

    [DataContract]
    public class Activity
    {
        /// <summary>
        /// Values for the status field, which is a plain int? and so accepts any number, not only
        /// these six.
        /// </summary>
        public const int StatusDone = 0;
        public const int StatusWaiting = 1;
        public const int StatusCreating = 2;
        public const int StatusNewActivity = 3;
        public const int StatusFailed = 4;
        public const int StatusCancel = 5;

        public const int TypeNormal = 0;
        public const int TypeFirstTime = 1;

        public const int Normal = 0;
        public const int Deleted = 1;

        public const int ItemTypePhoto = 0;
        public const int ItemTypeVideo = 1;
        public const int ItemTypeAudio = 2;
        public const int ItemTypeGrowth = 3;
        public const int ItemTypeWelcome = 4;
        public const int ItemTypeBirthday = 5;
        public const int ItemTypeLocation = 6;
        public const int ItemTypeFirstTime = 7;

        public const int CommentTypeText = 0;
        public const int CommentTypeVoice = 1;

        /// <summary>
        /// Values for the privacy field, ordered from 0 to 2.
        /// </summary>
        public const int PrivacySecret = 0;
        public const int PrivacyOpen = 1;
        public const int PrivacyPublic = 2;

        [DataMember]
        public long? actid;

        [DataMember]
        public long? bid;

        [DataMember]
        public long? updateTime;

        [DataMember]
        public long? createTime;

        [DataMember]
        public long? actiTime;

        [DataMember]
        public string des;

        [DataMember]
        public int? type;

        [DataMember]
        public long? owner;

        [DataMember]
        public string ownerName;

        [DataMember]
        public string secret;

        [DataMember]
        public int? itemNum;

        [DataMember]
        public int? commentNum;

        [DataMember]
        public int? status;

        [DataMember]
        public List<ActivityItem> itemList;

        [DataMember]
        public List<Comment> commentList;

        [DataMember]
        public int? local;

        [DataMember]
        public int? privacy;

        /// <summary>
        /// Returns true when any non-null item has type equal to ItemTypeFirstTime (7); for
        /// example, item types 0, null and 7 give true, while an empty list gives false because
        /// Exists finds no match.
        /// </summary>
        public bool IsFirstTime()
        {
            // Guards the Exists call below, which would throw on a null list.
            if (itemList == null)
            {
                return false;
            }
            // The null and HasValue checks skip missing entries and items without a type instead
            // of throwing on them.
            return itemList.Exists(p => { return p != null && p.type.HasValue && p.type.Value == Activity.ItemTypeFirstTime; });
        }
    }

    [DataContract]
    public class ActivityListRes : CommonRes
    {
        [DataMember]
        public List<Activity> list;
    }
}
