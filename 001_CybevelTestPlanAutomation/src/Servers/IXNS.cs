using Cybevel.Core.Encryption;
using Cybevel.TestPlanAutomation.Stations;
using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.Labels;
using Cybevel.TestPlanAutomation.Results;
using Cybevel.TestPlanAutomation.TestPlans;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Cybevel.TestPlanAutomation.Legacy;

namespace Cybevel.TestPlanAutomation.Servers
{
    /// <summary>
    /// Represents the XNS interface.
    /// </summary>
    public interface IXNS
    {
        #region Properties

        /// <summary>
        /// The address of the server.
        /// </summary>
        public string Address { get; }

        /// <summary>
        /// The URL of the server.
        /// </summary>
        public string URL { get; }
        #endregion

        #region Methods

        /// <summary>
        /// Gets the server version.
        /// </summary>
        /// <returns>XNS.Version</returns>
        public Task<Version> GetServerVersionAsync();

        /// <summary>
        /// Gets the server Test Plan.
        /// </summary>
        /// <param name="testPlanUUID">UUID of the Test Plan.</param>
        public Task<TestPlan> GetTestPlanAsync(string testPlanUUID);

        /// <summary>
        /// Gets the server test systems.
        /// </summary>
        /// <returns>List of test systems.</returns>
        /// <exception cref="ServerAccessError">Thrown when there is a database error.</exception>
        public Task<List<Station>> GetStationsAsync();

        /// <summary>
        /// Gets the server allowed test plans.
        /// </summary>
        /// <returns>List of test plans.</returns>
        /// <exception cref="ServerAccessError">Thrown when there is a database error.</exception>
        public Task<List<TestPlanRecord>> GetTestPlansAsync();

        /// <summary>
        /// Gets the results label text details to be printed or exported to a text file.
        /// </summary>
        /// <returns>History label text details.</returns>
        /// <param name="serialNumber">Serial number.</param>
        /// <param name="testPlan">Test plan.</param>
        /// <param name="printLabelID">Print Label XML ID.</param>
        /// <param name="exportLabelID">Export Label XML ID.</param>
        /// <param name="secondExportLabelID">Second Export Label XML ID.</param>
        /// <exception cref="ServerAccessError">Thrown when there is a database error.</exception>
        public Task<ResultsLabels> GetResultsLabelsAsync(string serialNumber, TestPlan testPlan, int? printLabelID = -1, string exportLabelID = "", string secondExportLabelID = "");

        /// <summary>
        /// Gets the unit to indicate wether a DUT has been tested or not.
        /// </summary>
        /// <returns>Returns whether DUT results are complete, incomplete or dont exist.</returns> 
        /// <param name="serialNumber">Serial number of the DUT.</param>
        /// <exception cref="ArgumentException">Thrown when serial number is null.</exception>
        public Task<EDUTTestState> GetDUTTestStateAsync(string serialNumber);

        /// <summary>
        /// Gets the latest results for a DUT.
        /// </summary>
        /// <returns>CombinedDUTResults object.</returns> 
        public Task<CombinedDUTResults> GetLatestResultsForDUTAsync(string serialNumber);

        /// <summary>
        /// Configures a device to report test resuts to the XNS.
        /// </summary>
        /// <returns>Task that represents the device is configured.</returns> 
        public Task AddDeviceResultsReportingPrivileges(IDevice device);

        /// <summary>
        /// Returns the authentication result of the user credentials recorded in the server.
        /// </summary>
        /// <returns>Contains the authentication result of the user credentials recorded in the server.</returns> 
        /// <param name="credential">Contains the user name, password, and domain of the user.</param>
        public Task<XNSAuthenticationResponse> AuthenticateUserAsync(NetworkCredential credential);
        #endregion
    }
}
