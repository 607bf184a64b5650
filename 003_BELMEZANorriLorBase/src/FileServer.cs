/*
 * Data contract with two serialized strings: an area and a server.
 */
namespace BELMEZA.NorriLor.Base
{
    using System.Runtime.Serialization;

    [DataContract]
    public class FileServer
    {
        [DataMember]
        public string area;
        [DataMember]
        public string server;
    }
}
