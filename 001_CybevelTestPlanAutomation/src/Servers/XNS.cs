/*
 * Talks over HTTP to a server on a fixed port: it reads the server version, test plans, station
 * data, label files and a DUT's latest results, and it posts device heartbeats, measurement
 * results and login requests. Every call builds its URL from the Address given to the constructor,
 * so the calls need no set order and keep no state between them. All calls share one HttpClient.
 * Responses are read with one set of JSON options that holds the custom converters, and polarity
 * results are written with a second set that has none.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.Converters;
using Cybevel.TestPlanAutomation.Devices;
using Cybevel.TestPlanAutomation.Exceptions;
using Cybevel.TestPlanAutomation.Labels;
using Cybevel.TestPlanAutomation.Peripherals;
using Cybevel.TestPlanAutomation.Results;
using Cybevel.TestPlanAutomation.Stations;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.Core.Localization;

namespace Cybevel.TestPlanAutomation.Servers
{
    public class XNS : IXNS, IInternalXNS
    {
        private string address;
        /// <summary>
        /// Used both in URL and in the heartbeat's ServerAddress, so the two always name the same
        /// port.
        /// </summary>
        private const int PORT = 8083;
        /// <summary>
        /// One client for every request, login included, so its 5 second timeout covers each call;
        /// a slower response ends in an exception instead of a result.
        /// </summary>
        private readonly HttpClient client;
        /// <summary>
        /// Read options: case-insensitive property matching plus the converters added in the
        /// constructor, which turn the server's JSON into the enum, list and test element types.
        /// </summary>
        private readonly JsonSerializerOptions options;
        /// <summary>
        /// Has no custom converters, and is used only when posting polarity results.
        /// </summary>
        private readonly JsonSerializerOptions writeOptions;
        private readonly RecordsToStationConverter recordsToStationConverter;
        private readonly CableCoreSizeToStringConverter cableCoreSizeToStringConverter;
        private readonly TestPlanProcessor testPlanProcessor;
        private readonly ICatalogProvider catalogProvider;

        public XNS(string address, ICatalogProvider catalogProvider)
        {
            Address = address;
            this.catalogProvider = catalogProvider;
            client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
            options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            options.Converters.Add(new TestElementConverter());
            options.Converters.Add(new IntListConverter());
            options.Converters.Add(new JSONLengthModeConverter());
            options.Converters.Add(new JSONRLModeConverter());
            options.Converters.Add(new JSONResultsDisplayModeConverter());
            options.Converters.Add(new JSONCableCoreSizeConverter());
            options.Converters.Add(new JSONMTJModeConverter());
            options.Converters.Add(new JSONReferenceOrderModeConverter());
            options.Converters.Add(new JSONResolutionConverter());
            writeOptions = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
            };
            recordsToStationConverter = new RecordsToStationConverter();
            cableCoreSizeToStringConverter = new CableCoreSizeToStringConverter();
            testPlanProcessor = new TestPlanProcessor();
        }

        public string Address { get => address; private set => address = value; }
        public string URL => $"http://{Address}:{PORT}/";

        public async Task<Version> GetServerVersionAsync()
        {
            // The non-generic overload returns object, hence the cast; Version.Parse throws if the
            // server's string is not a valid version.
            XNSVersion xnsVersion = await client.GetFromJsonAsync(URL + "api/system/version", typeof(XNSVersion), options) as XNSVersion;
            return Version.Parse(xnsVersion.Version);
        }
        public async Task<List<TestPlanRecord>> GetTestPlansAsync()
        {
            List<TestPlanRecord> testPlans = await client.GetFromJsonAsync(URL + "integration/testplans", typeof(List<TestPlanRecord>), options) as List<TestPlanRecord>;
            // Reverses the list in place on a pool thread, so callers get the entries in the
            // reverse of the server's order.
            await Task.Run(() => { testPlans.Reverse(); });
            return testPlans;
        }
        public async Task<TestPlan> GetTestPlanAsync(string testPlanUUID)
        {
            TestPlansMessage testPlansMessage = await client.GetFromJsonAsync(URL + "api/test-plans?uuid=" + testPlanUUID, typeof(TestPlansMessage), options) as TestPlansMessage;

            // A UUID that matches nothing returns an empty list, not an HTTP error, so the missing
            // case is caught here.
            if (testPlansMessage.TestPlans.Count == 0)
            {
                throw new TestPlanNotFoundException(catalogProvider.CurrentCatalog.GetString("XNS does not contain a test plan with UUID {0}.", testPlanUUID));
            }

            // Only the first match is used; it goes through the processor and that same object is
            // returned.
            testPlanProcessor.ProcessTestPlan(testPlansMessage.TestPlans[0]);
            return testPlansMessage.TestPlans[0];
        }
        public virtual async Task<List<Station>> GetStationsAsync()
        {
            // The four requests run one after another; if any fails, the exception propagates and
            // no stations are built.
            StationsMessage stationsMessage = await client.GetFromJsonAsync<StationsMessage>(URL + "api/stations", options);
            DevicesMessage devicesMessage = await client.GetFromJsonAsync<DevicesMessage>(URL + "api/devices", options);
            PeripheralsMessage peripheralsMessage = await client.GetFromJsonAsync<PeripheralsMessage>(URL + "api/peripherals", options);
            List<DeviceTypeRecord> deviceTypeRecords = await client.GetFromJsonAsync<List<DeviceTypeRecord>>(URL + "api/device-types", options);

            return recordsToStationConverter.ConvertAll(stationsMessage.StationRecords, devicesMessage.DeviceRecords, peripheralsMessage.PeripheralRecords, deviceTypeRecords);
        }
        /// <summary>
        /// Sentinels: -1 for the print ID and "" for the export IDs mean "not given, use the test
        /// plan", while an explicit null means "none" and skips the fallback.
        /// </summary>
        public async Task<ResultsLabels> GetResultsLabelsAsync(string serialNumber, TestPlan testPlan, int? printLabelID = -1, string exportLabelID = "", string secondExportLabelID = "")
        {
            if (serialNumber == string.Empty)
            {
                throw new ArgumentException(catalogProvider.CurrentCatalog.GetString("No serial number specified. A serial number must be specified to get results labels."));
            }

            // A caller who passes null here gets no fallback, because only -1 triggers the lookup
            // in the test plan's wizard data.
            if (printLabelID == -1) //this is the library's way of indicating the caller didn't specify any print label ID
            {
                //try to get printLabelID from test plan instead
                if (testPlan.WizardData.PrintLabelID != null)
                {
                    printLabelID = testPlan.WizardData.PrintLabelID;
                }
                else
                {
                    printLabelID = null;
                }
            }
            if (exportLabelID == string.Empty)
            {
                //try to get exportLabelID from test plan instead
                if (testPlan.WizardData.ExportLabelID != null)
                {
                    exportLabelID = testPlan.WizardData.ExportLabelID;
                }
                else
                {
                    exportLabelID = null;
                }
            }
            if (secondExportLabelID == string.Empty)
            {
                // Try to get secondExportLabelID from test plan instead
                if (testPlan.WizardData.SecondExportLabelID != null)
                {
                    secondExportLabelID = testPlan.WizardData.SecondExportLabelID;
                }
                else
                {
                    secondExportLabelID = null;
                }
            }
            // Reached after the fallbacks, so this throws only when neither the caller nor the
            // test plan supplies any label.
            if (printLabelID == null && exportLabelID == null && secondExportLabelID == null)
            {
                throw new InvalidOperationException(catalogProvider.CurrentCatalog.GetString("No labels specified to print or export. A print or export label must be specified explicitly or a label must exist in the test plan."));
            }

            string url = URL + "api/labels/print-label?";
            string request;
            // The request kind comes from which IDs remain. For example, print 3, export null and
            // second "B" give "labelId=3&secondExportedLabelId=B" with request=both, and export
            // "A" alone gives request=export.
            if (printLabelID != null && (exportLabelID != null || secondExportLabelID != null))
            {
                url += "labelId=" + printLabelID;
                if (exportLabelID != null)
                {
                    url += "&exportedLabelId=" + exportLabelID;
                }
                if (secondExportLabelID != null)
                {
                    url += "&secondExportedLabelId=" + secondExportLabelID;
                }
                request = "both";
            }
            else if (printLabelID != null)
            {
                url += "labelId=" + printLabelID;
                request = "print";
            }
            else if (exportLabelID != null)
            {
                url += "exportedLabelId=" + exportLabelID;
                request = "export";
                if (secondExportLabelID != null)
                {
                    url += "&secondExportedLabelId=" + secondExportLabelID;
                }
            }
            else
            {
                url += "secondExportedLabelId=" + secondExportLabelID;
                request = "export";
            }

            // The first query parameter is already written, so every later one begins with '&'.
            url += "&serialNum=" + serialNumber;
            url += "&cableCoreSize=" + cableCoreSizeToStringConverter.Convert(testPlan.CableCoreSize);
            url += "&testPlanId=" + testPlan.ID;
            url += "&request=" + request;

            ResultsLabelsMessage resultsLabelsMessage = await client.GetFromJsonAsync<ResultsLabelsMessage>(url, options);

            return resultsLabelsMessage.ResultsLabels;
        }
        /// <summary>
        /// ILRL completion decides the state whenever it is set; polarity is checked only when ILRL
        /// has no completion flag, and if polarity is null as well the result is NoResults.
        /// </summary>
        public async Task<EDUTTestState> GetDUTTestStateAsync(string serialNumber)
        {
            CombinedDUTResults combinedDUTResults = await GetLatestResultsForDUTAsync(serialNumber);
            if (combinedDUTResults.ILRLResults.IsTestCompleted != null)
            {
                return combinedDUTResults.ILRLResults.IsTestCompleted == true ? EDUTTestState.Complete : EDUTTestState.Incomplete;
            }
            else
            {
                return combinedDUTResults.PolarityResults.OverallPassed == null ? EDUTTestState.NoResults : combinedDUTResults.PolarityResults.OverallPassed == true ? EDUTTestState.Complete : EDUTTestState.Incomplete;
            }
        }
        public async Task<CombinedDUTResults> GetLatestResultsForDUTAsync(string serialNumber)
        {
            // The first request only inspects the status, and its body is not used; a successful
            // call makes a second GET to the same URL to deserialize.
            HttpResponseMessage response = await client.GetAsync(URL + "integration/results/combined-measurements?dutSn=" + serialNumber);
            // A 400 for this serial number is treated as "no results yet", not as an error.
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                // Gives callers such as GetDUTTestStateAsync non-null ILRL and polarity objects to
                // inspect, in place of an exception.
                return CreateEmptyCombinedResults(serialNumber);
            }
            // Any other non-success status throws here, before the second request.
            response.EnsureSuccessStatusCode();
            return await client.GetFromJsonAsync<CombinedDUTResults>(URL + "integration/results/combined-measurements?dutSn=" + serialNumber, options);
        }
        public async Task AddDeviceResultsReportingPrivileges(IDevice device)
        {
            HeartBeat heartBeat = new();
            string ipAddress = device.Address;
            // For this device type the adapter's IP is preferred; any failure reading it is
            // swallowed, and device.Address stays as the fallback.
            if (device is CybevelDevice cybevelDevice)
            {
                try
                {
                    IPAddress adapterAddress = await cybevelDevice.GetIPAddressAsync();
                    ipAddress = adapterAddress.ToString();
                }
                catch { }
            }
            heartBeat.SerialNumber = device.SerialNumber;
            heartBeat.Model = device.Name;
            heartBeat.FirmwareVersion = device.FirmwareVersion.ToString();
            heartBeat.IPAddress = ipAddress;
            heartBeat.Port = 80; //set it to 80 for now but will become obsolete
            // Host and port without a scheme, unlike URL.
            heartBeat.ServerAddress = Address + ":" + PORT;
            heartBeat.Status = "Cable Assembly App";
            heartBeat.Uptime = 49; //set it to 49 minutes for now but will become obsolete
            // The response is not checked, so a failed heartbeat does not raise an error here.
            await client.PostAsJsonAsync(URL + "device/heartbeat", heartBeat);
        }
        public async Task<XNSAuthenticationResponse> AuthenticateUserAsync(NetworkCredential credential)
        {
            var authenticationClient = client;
            // The anonymous type's property names become the JSON keys, giving a body of the form
            // {"username":…,"password":…}.
            StringContent content = new(JsonSerializer.Serialize(new { username = credential.UserName, password = credential.Password }), System.Text.Encoding.UTF8, "application/json");
            try
            {
                HttpResponseMessage response = await authenticationClient.PostAsync(URL + "api/auth/login", content);
                // The status code is not checked; the body is deserialized whatever the server
                // returns.
                return await response.Content.ReadFromJsonAsync<XNSAuthenticationResponse>(options);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs on both success and failure, so the request content holding the password is
                // disposed either way.
                content.Dispose();
                content = null;
                GC.Collect();
            }
        }

        async Task IInternalXNS.SendServerRLMResults(ServerRLMResults serverRLMResults)
        {
            // Posted with the converter-bearing read options.
            HttpResponseMessage response = await client.PostAsJsonAsync(URL + "device/results", serverRLMResults, options);
            // The body is read and discarded before the status check.
            await response.Content.ReadAsStringAsync();
            response.EnsureSuccessStatusCode();
        }

        async Task IInternalXNS.SendServerPolarityResults(ServerPolarityResults serverPolarityResults)
        {
            // Uses writeOptions, so none of the custom converters apply to this payload.
            var response = await client.PostAsJsonAsync(URL + "device/results", serverPolarityResults, writeOptions);
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Supplies the result GetLatestResultsForDUTAsync returns on a 400: it keeps the serial
        /// number and holds new ILRL and polarity objects and an empty legacy list.
        /// </summary>
        private CombinedDUTResults CreateEmptyCombinedResults(string serialNumber)
        {
            var ilrl = new CombinedILRLResults();
            var polarity = new CombinedPolarityResults();

            return new CombinedDUTResults
            {
                DUTSerialNumber = serialNumber,
                ILRLResults = ilrl,
                PolarityResults = polarity,
                LegacyResults = new List<object>()
            };
        }
    }

    /// <summary>
    /// Shape of the version endpoint's JSON; its Version string is parsed by GetServerVersionAsync.
    /// </summary>
    internal class XNSVersion
    {
        public string Version { get; set; }
    }
}
