using Cybevel.Core.Localization;
using Cybevel.TestPlanAutomation.Devices;
using Cybevel.TestPlanAutomation.Servers;
using Cybevel.TestPlanAutomation.Stations;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Servers
{
    /// <summary>
    /// An <see cref="XNS"/> that simulates station devices.
    /// </summary>
    public class DeviceSimulatedXNS : XNS
    {
        private List<Station> stations;
        /// <summary>
        /// One client per instance, with a short timeout.
        /// </summary>
        private readonly HttpClient client;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSimulatedXNS"/> class.
        /// </summary>
        /// <param name="address">The address of the Test Automation Server.</param>
        /// <param name="catalogProvider">The localized string catalog provider.</param>
        public DeviceSimulatedXNS(string address, ICatalogProvider catalogProvider)
            : base(address, catalogProvider)
        {
            stations = new List<Station>();
            client = new HttpClient() 
            { 
                Timeout = System.TimeSpan.FromSeconds(5) 
            };
        }

        /// <summary>
        /// Configures station records for the test server to use.
        /// </summary>
        /// <param name="stations">The stations.</param>
        public async Task ConfigureStations(IEnumerable<Station> stations)
        {
            // The list is replaced wholesale, so earlier stations are dropped.
            this.stations = stations.ToList();
            foreach (var station in stations)
            {
                foreach (var device in station.Devices.OfType<Cybevel.Hardware.Devices.ReturnLoss.IRLM>())
                {
                    // Reporting privileges are added one device at a time, and only for
                    // return-loss devices.
                    await AddDeviceResultsReportingPrivileges(device);
                }
            }
        }

        /// <summary>
        /// Retrieves station information from the XNS.
        /// </summary>
        /// <returns>The stations.</returns>
        public override Task<List<Station>> GetStationsAsync()
        {
            // Returns the same list instance, not a copy.
            return Task.FromResult(stations);
        }
    }
}
