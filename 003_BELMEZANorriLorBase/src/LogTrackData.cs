/*
 * Data contract with two serialized strings: data and an ip.
 */
namespace BELMEZA.NorriLor.Base
{
    using System.Runtime.Serialization;

    [DataContract]
    public class LogTrackData
    {
        [DataMember]
        public string data;
        [DataMember]
        public string ip;
    }
}
