/*
 * Serializable server address and station ID. An empty ServerIP makes LoadSettingsAsync return
 * before connecting, and StationID starts at -2.
 */
using System.Runtime.Serialization;

namespace CableAssembly.Settings
{
    [DataContract]
    internal class Settings
    {
        public Settings()
        {
            ServerIP = string.Empty;
            StationID = -2;
        }

        [DataMember]
        public string ServerIP
        {
            get; set;
        }

        [DataMember]
        public int StationID
        {
            get; set;
        }
    }
}
