/*
 * Response contract that extends CommonRes with two info strings, a result flag and a file server.
 */
namespace BELMEZA.NorriLor.Base
{
    using System.Runtime.Serialization;

    [DataContract]
    public class FileServerRes : CommonRes
    {
        [DataMember]
        public string serAppInfo;
        [DataMember]
        public string logTrackInfo;
        [DataMember]
        public bool resultCodeOK;
        /// <summary>
        /// Nested FileServer, serialized through its own data contract.
        /// </summary>
        [DataMember]
        public FileServer server;
    }
}
