/*
 * LocalFileData ties a file path to an activity item by bid, actid and itemIndex; FileDataRes
 * returns a FileData on top of CommonRes.
 */
using System.Runtime.Serialization;

namespace BELMEZA.NorriLor.Base
{
    [DataContract]
    public class LocalFileData
    {
        [DataMember]
        public string filePath;

        /// <summary>
        /// Unlike most contracts here, these fields are not nullable, so unset values read as 0,
        /// not null.
        /// </summary>
        [DataMember]
        public long bid;

        [DataMember]
        public long actid;

        [DataMember]
        public int itemIndex;

        [DataMember]
        public int duration;

        [DataMember]
        public string farm;
    }

    [DataContract]
    public class FileDataRes : CommonRes
    {
        [DataMember]
        public FileData fileData;
    }
}
