/*
 * Carries a version check reply on top of CommonRes: version name and code, release time, download
 * location, app name, description and a nullable newVersion flag.
 */
using System.Runtime.Serialization;

namespace BELMEZA.NorriLor.Base
{
    [DataContract]
    public class AppVersionRes : CommonRes
    {
        [DataMember]
        public bool? newVersion;

        [DataMember]
        public string version;

        [DataMember]
        public long? releaseDate;

        [DataMember]
        public string downloadUrl;

        [DataMember]
        public string appName;

        [DataMember]
        public int? versionCode;

        [DataMember]
        public string des;
    }
}
