/*
 * Serializable connection settings for the MS12001 database, starting as empty strings and the
 * default authentication mode.
 */
using System.Runtime.Serialization;
using Cybevel.TestPlanAutomation.Legacy;

namespace CableAssembly.Settings
{
    [DataContract]
    internal class DatabaseSettings
    {
        /// <summary>
        /// An empty Database is what makes LoadDatabaseSettingsAsync skip connecting, and the
        /// cleared-database handler writes these same values back.
        /// </summary>
        public DatabaseSettings()
        {
            Server = string.Empty;
            Database = string.Empty;
            AuthenticationMode = default;
        }

        [DataMember]
        public string Server
        {
            get; set;
        }

        [DataMember]
        public string Database
        {
            get; set;
        }

        [DataMember]
        public EAuthenticationMode AuthenticationMode
        {
            get; set;
        }
    }
}
