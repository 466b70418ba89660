/*
 * Serializable printer and export locations for the local station. Null in each means none is set,
 * and SettingsManager passes all three to SetupLocalStation.
 */
using System.Runtime.Serialization;

namespace CableAssembly.Settings
{
    [DataContract]
    internal class LocalStationSettings
    {
        public LocalStationSettings()
        {
            PrinterName = null;
            ExportLocation = null;
        }

        [DataMember]
        public string? PrinterName
        {
            get; set;
        }

        [DataMember]
        public string? ExportLocation
        {
            get; set;
        }

        [DataMember]
        public string? SecondExportLocation
        {
            get; set;
        }
    }
}
