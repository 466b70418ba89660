/*
 * Writes one device-under-test result set from a test plan run into an SQL Server database made of
 * TTestTemplate, TDutModel and dbo stored procedures. SendServerRLMResults is the entry point. It
 * opens a connection held in a field and finds or creates the test for the plan, which means its
 * connectors, an optional polarity type, a DUT model, the test row and its wavelengths. It then
 * builds a list of per-fiber, per-wavelength results, merges this block's readings into it, and
 * writes a new DUT measurement, its fiber rows and a hardware row before closing the connection.
 * Every database helper issues its command on that shared connection, so the helpers only work
 * between OpenConnectionAsync and CloseConnection. Each open also sets three column types inside a
 * short transaction, and under SQL Server Authentication the credential source can be swapped at
 * runtime.
 */
using System.Linq;

namespace Cybevel.TestPlanAutomation.Legacy
{
    /// <summary>Database class functions required for legacy MS12001 report generation capability.</summary>
    public class MS12001Database
    {
        /// <summary>The SQL connection used by the database class.</summary>
        private System.Data.SqlClient.SqlConnection databaseConnection;

        /// <summary>The SQL credential service, if using SQL Server Authentication.</summary>
        private ISqlCredentialService sqlCredentialService;

        /// <summary>The authentication mode to use when connecting to the database.</summary>
        private readonly EAuthenticationMode authenticationMode;

        /// <summary>The address of the SQL server.</summary>
        private readonly string server;

        /// <summary>The database name on the SQL server.</summary>
        private readonly string database;

        /// <summary>Create a new <see cref="MS12001Database"/> class instance.</summary>
        /// <param name="server">The address of the SQL server to connect to.</param>
        /// <param name="database">The database name on the SQL server.</param>
        /// <param name="authenticationMode">The authentication mode to use when connecting to the database.</param>
        /// <param name="sqlCredentialService">The SQL credentials to use for SQL Server authentication.</param>
        public MS12001Database(string server,
            string database,
            EAuthenticationMode authenticationMode,
            ISqlCredentialService? sqlCredentialService = null)
        {
            // The two checks make the credential service required for SQL Server Authentication
            // and forbidden for Windows Authentication; any other mode value passes both checks
            // and is stored with whatever service was given.
            if (authenticationMode == EAuthenticationMode.SQLServerAuthentication && sqlCredentialService == null)
                throw new System.ArgumentException("An SQL credential service must be specified when using SQL Server Authentication.");

            if (authenticationMode == EAuthenticationMode.WindowsAuthentication && sqlCredentialService != null)
                throw new System.ArgumentException("An SQL credential service must not be specified when using Windows Authentication.");

            // Server and database are only read by OpenConnectionAsync, which builds a fresh
            // connection string and SqlConnection from them on every open.
            this.server = server;
            this.database = database;
            this.authenticationMode = authenticationMode;

            // This field is not readonly because MigrateSqlCredentialServiceAsync replaces it;
            // under Windows Authentication it stays null.
            this.sqlCredentialService = sqlCredentialService;
        }

        /// <summary>Test the connection using the connection properties specified when this instance was created.</summary>
        public async System.Threading.Tasks.Task TestConnectionAsync()
        {
            // Opening runs the same setup as a real send, including the ALTER TABLE transaction in
            // OpenConnectionAsync, so a successful test shows that the login can both connect and
            // alter those tables.
            await OpenConnectionAsync(authenticationMode, sqlCredentialService);
            CloseConnection();
        }

        /// <summary>Migrate to a new SQL credential service, if using SQL Server Authentication.</summary>
        /// <param name="newSqlCredentialService">The new SQL credential service to use.</param>
        public async System.Threading.Tasks.Task MigrateSqlCredentialServiceAsync(ISqlCredentialService newSqlCredentialService)
        {
            // Only the Windows case is rejected here; the credential is read from the service held
            // since construction or since the last migration.
            if (authenticationMode == EAuthenticationMode.WindowsAuthentication)
                throw new System.InvalidOperationException("Database connection is configured to use Windows Authentication. Windows Authentication does not use an SQL credential service.");

            // The credential is read from the current service and handed to the new one before the
            // current one is cleared, so if reading or storing fails, the old service still holds
            // it and the field is left unchanged.
            var credentials = await sqlCredentialService.GetCredentialAsync();
            await newSqlCredentialService.ChangeCredentialAsync(credentials);
            await sqlCredentialService.ClearCredentialAsync();
            // Disposal is optional: only services that implement IDisposable are disposed, and
            // only after their stored credential has been cleared.
            if (sqlCredentialService is System.IDisposable disposableSqlCredentialService)
            {
                disposableSqlCredentialService.Dispose();
            }

            // From here on, OpenConnectionAsync draws credentials from the new service at each
            // open.
            sqlCredentialService = newSqlCredentialService;
        }

        /// <summary>Complete preparatory database tasks and send server results for a generated RLM test.</summary>
        /// <param name="testPlan">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> associated with the results.</param>
        /// <param name="testBlock">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestBlock"/> associated with the results.</param>
        /// <param name="internalResults">The <see cref="Cybevel.TestPlanAutomation.TestPlans.Results.InternalRunnerServerRLMResults"/> containing the results.</param>
        /// <param name="serverResults">The <see cref="Cybevel.TestPlanAutomation.TestPlans.Results.ServerRLMResults"/> containing the results.</param>
        /// <exception cref="System.Exception">Database write error.</exception>
        internal async System.Threading.Tasks.Task SendServerRLMResults(
Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan,
Cybevel.TestPlanAutomation.TestPlans.TestBlock testBlock,
Cybevel.TestPlanAutomation.TestPlans.Results.InternalRunnerServerRLMResults internalResults,
Cybevel.TestPlanAutomation.TestPlans.Results.ServerRLMResults serverResults)
        {
            // The whole send runs on one connection, opened here and closed in the finally block
            // whether the steps succeed or throw; the catch only rethrows. No transaction spans
            // these steps, so rows written by helpers that finished before a failure remain in the
            // database.
            try
            {
                await OpenConnectionAsync(authenticationMode, sqlCredentialService);

                (var testExists, int testID, var testUpdatedTime) = await GetTestDetails(testPlan.Name);
                // The first lookup uses the plan name exactly as given, and index stays 0 when it
                // finds a test, so that test's id is reused. Otherwise the generated names
                // XNS-<name>-1, -2 and so on are probed in turn.
                int index = 0;
                if (testExists == false)
                {
                    // The loop stops at the first generated name that is either absent or whose
                    // stored update time is not earlier than the plan's UpdatedAt converted from
                    // UTC to local time. Example: plan P1 is updated at 10:00 local. If XNS-P1-1
                    // exists with 09:00, the loop moves on; if XNS-P1-2 is absent, it stops with
                    // index 2 and testExists false, and a new test is made under that name. Had
                    // XNS-P1-1 been stored at 10:00 or later, that test would be used.
                    do
                    {
                        (testExists, testID, testUpdatedTime) = await GetTestDetails(GetTestName(testPlan, ++index));
                    }
                    while (testExists && System.TimeZoneInfo.ConvertTimeFromUtc(testPlan.UpdatedAt, System.TimeZoneInfo.Local) > testUpdatedTime);
                }

                // The length check runs before anything is created, so an oversized connector list
                // aborts the send without writing connectors, a DUT or a test. It uses the index
                // found above because that index is part of every connector name. Its
                // 2000-character limit matches the varchar(2000) type OpenConnectionAsync gives
                // Dtm_ConAs and Dtm_ConBs.
                if (CheckConnectorsAgainstFieldLimit(testPlan, index) == false)
                    throw new Cybevel.TestPlanAutomation.Exceptions.CannotCreateMS12001TestException("Cannot create MS12001 test for test plan. The list of end A and end B connectors is too long. Reduce the number of cables in the test plan or shorten the test plan name.");

                // Reached with testExists false only when no up-to-date test was found.
                // CreateTestForTestPlan writes the connectors, polarity, DUT, test and wavelengths
                // under the name for this index and returns the new test id.
                if (testExists == false)
                    testID = await CreateTestForTestPlan(testPlan, index);

                System.Collections.Generic.List<FiberResult> fiberResults;
                int measurementID;
                // When results for this serial number already exist under the test, their fiber
                // rows are loaded so that readings from earlier sends are kept; otherwise a blank
                // grid of fiber and wavelength entries is built. The measurement id read here only
                // serves to fetch those rows and is replaced below.
                if (await CheckIfResultsExistForDUT(testID, serverResults.DUTSerialNumber))
                {
                    measurementID = await GetExistingDUTResultsID(testID, serverResults.DUTSerialNumber);

                    fiberResults = await GetExistingFiberResults(measurementID);
                }
                else
                {
                    fiberResults = CreateFiberResultsForTestPlan(testPlan);
                }

                // Order matters here. SetupFiberResultsForTest first clears the columns this test
                // block is responsible for and marks them Skipped. AddTestResultsToFiberResults
                // then fills in the readings that arrived, so a test that produced no reading
                // stays Skipped instead of keeping an older value.
                SetupFiberResultsForTest(testPlan, testBlock, fiberResults);
                AddTestResultsToFiberResults(fiberResults, internalResults);
                // A new measurement row is created even when existing results were found. Every
                // fiber result, including values carried over from the earlier measurement, is
                // written under the new id, and the row's overall status is computed from the
                // merged list.
                measurementID = await CreateDUTMeasurementForTest(testPlan, testID, fiberResults, serverResults);
                await WriteFiberResults(fiberResults, measurementID);

                // The hardware row is written last, against the same new measurement id.
                await CreateHardwareForDUTMeasurement(measurementID, serverResults);
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                // Closes the connection only if it is open; see CloseConnection.
                CloseConnection();
            }
        }

        /// <summary>Get details of an existing test in the database.</summary>
        /// <param name="testName">The test name to read.</param>
        private async System.Threading.Tasks.Task<(bool testExists, int testID, System.DateTime testUpdatedTime)> GetTestDetails(string testName)
        {
            // build test parameters
            System.Data.SqlClient.SqlCommand testCommand = new System.Data.SqlClient.SqlCommand("SELECT tst_id, tst_upddt FROM TTestTemplate WHERE tst_name = @test and tst_status <> 'DELETED'", databaseConnection);
            // The name is passed as a parameter rather than concatenated into the SQL text. Rows
            // with status DELETED are excluded, so a deleted test's name counts as free.
            // OpenConnectionAsync makes tst_name a char(150) column, so stored names are
            // space-padded, but SQL Server ignores trailing spaces in = comparisons and they still
            // match.
            testCommand.Parameters.AddWithValue("@test", testName);

            // execute query
            try
            {
                // The reader is closed on both return paths before the command is disposed,
                // because the shared connection cannot run its next command while a reader is
                // still open.
                var dataReader = await testCommand.ExecuteReaderAsync();

                // When no row matches, the method returns (false, -1, DateTime.MinValue), and
                // callers go by testExists rather than by the id. When several rows match, only
                // the first row read is used.
                if (dataReader.HasRows == false)
                {
                    dataReader.Close();
                    return (false, -1, System.DateTime.MinValue);
                }
                    
                dataReader.Read();
                // Column 0 is tst_id and column 1 is tst_upddt, following the order of the SELECT
                // list.
                int testID = dataReader.GetInt32(0);
                var testUpdatedTime = dataReader.GetDateTime(1);
                dataReader.Close();
                return (true, testID, testUpdatedTime);
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                // Disposing the command leaves the shared connection open for the next helper.
                testCommand.Dispose();
            }
        }

        /// <summary>Create a test for the test plan.</summary>
        /// <param name="testPlan">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> to create the test for.</param>
        private async System.Threading.Tasks.Task<int> CreateTestForTestPlan(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan, int index)
        {
            // build test parameters
            System.Data.SqlClient.SqlCommand addTestCommand = new System.Data.SqlClient.SqlCommand("dbo.TEST_Add_Test", databaseConnection);
            // The steps run in dependency order. Connectors come first, then the polarity type if
            // polarity is tested, then the DUT model, which is given the first connector pair's
            // names and the polarity name. The test row comes last and is given the DUT part
            // number, and each step is a separate stored procedure call on the shared connection.
            addTestCommand.CommandType = System.Data.CommandType.StoredProcedure;

            // The returned (A, B) name pairs supply the DUT model's starting and ending connectors
            // and its ConAs and ConBs lists.
            var connectors = await CreateConnectorsForTestPlan(testPlan, index);

            if (testPlan.WizardData.Assembly.TestPolarity)
            {
                await CreatePolarityForTestPlan(testPlan, index);
            }

            await CreateDUTForTestPlan(testPlan, index, connectors, testPlan.WizardData.Assembly.TestPolarity);

            addTestCommand.Parameters.AddWithValue("@Tst_Name", GetTestName(testPlan, index));
            addTestCommand.Parameters.AddWithValue("@Tst_Type", GetTestType(testPlan));
            addTestCommand.Parameters.AddWithValue("@Tst_Reflectance", GetTestReflectance(testPlan));
            addTestCommand.Parameters.AddWithValue("@Tst_Il", GetTestIL(testPlan));
            addTestCommand.Parameters.AddWithValue("@Tst_Label1", string.Empty);
            addTestCommand.Parameters.AddWithValue("@Tst_Label2", string.Empty);
            addTestCommand.Parameters.AddWithValue("@Tst_Remark", "Auto generated test- DO NOT CHANGE");
            addTestCommand.Parameters.AddWithValue("@Dtm_PartNumber", GetDUTName(testPlan, index));
            // @NewId is an InputOutput parameter. After execution its value is read back as the
            // new test id, both for the wavelength rows and as this method's return value; testID
            // and Parameters["@NewId"] are the same object.
            var testID = new System.Data.SqlClient.SqlParameter("@NewId", System.Data.SqlDbType.Int);
            testID.Direction = System.Data.ParameterDirection.InputOutput;
            addTestCommand.Parameters.Add(testID);

            // Secondary switch parameters are added only when UseSwitch2 is set. The channel count
            // sent is the highest value in Switch2Channels, not the number of entries: channels 1,
            // 2 and 5 give a count of 5 and the list "1,2,5".
            if (testPlan.WizardData.Equipment.UseSwitch2)
            {
                addTestCommand.Parameters.AddWithValue("@Tst_IsSecondarySwitch", 1);
                addTestCommand.Parameters.AddWithValue("@Tst_SecondarySwitchChannelsCount", testPlan.WizardData.Equipment.Switch2Channels.Max());
                addTestCommand.Parameters.AddWithValue("@Tst_SecondarySwitchMapCSV", GetSecondarySwitchChannelsText(testPlan));
            }

            // @Tst_DUTType is always 1, and @Tst_Polarity uses the same -1/0 encoding as the IL
            // and reflectance flags.
            addTestCommand.Parameters.AddWithValue("@Tst_DUTType", 1);
            addTestCommand.Parameters.AddWithValue("@Tst_Polarity", GetTestPolarity(testPlan));

            // execute stored procedure and create wavelengths
            try
            {
                // Wavelength rows are written only after the test row exists, using the id
                // returned in @NewId. The finally block disposes the command after that value has
                // been read, and testID still holds it for the return below.
                await addTestCommand.ExecuteNonQueryAsync();
                await CreateTestWavelengthsForTestPlan(testPlan, (int)addTestCommand.Parameters["@NewId"].Value);
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                addTestCommand.Dispose();
            }

            return (int)testID.Value;
        }

        /// <summary>Check all connectors against the character limit in the Cybevel database schema.</summary>
        /// <param name="testPlan">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> to check the connectors for.</param>
        private bool CheckConnectorsAgainstFieldLimit(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan, int index)
        {
            // Builds connector names the same way CreateConnectorsForTestPlan does, so the lengths
            // checked here are the lengths that are later joined into ConAs and ConBs.
            var aConnectors = new System.Collections.Generic.List<string>();
            var bConnectors = new System.Collections.Generic.List<string>();
            // The selected fibers are those whose FiberToCableBreakMap value is true. Each is
            // turned into its zero-based position in Equipment.Fibers and kept only if it is below
            // CablesPerAssembly × FibersPerCable; with 2 cables of 12 fibers, positions 0 to 23
            // are kept.
            var connectedFibers = testPlan.WizardData.Equipment.FiberToCableBreakMap.Where(fiberToCableBreak => fiberToCableBreak.Value).Select(fiberToCableBreak => fiberToCableBreak.Key).Select(fiber => testPlan.WizardData.Equipment.Fibers.IndexOf(fiber)).Where(fiberIndex => fiberIndex < (testPlan.WizardData.CablesPerAssembly * testPlan.WizardData.FibersPerCable));

            foreach (int id in connectedFibers)
            {
                // Example: plan name P1 with index 2 gives XNS-P1-2-A5 and XNS-P1-2-B5 for
                // position 5.
                aConnectors.Add(GetTestName(testPlan, index) + "-A" + id.ToString());
                bConnectors.Add(GetTestName(testPlan, index) + "-B" + id.ToString());
            }

            // Each side is joined with commas exactly as GetConnectorsDatabaseText will join it,
            // and either list over 2000 characters rejects the plan. An empty selection gives two
            // empty strings and passes.
            if((string.Join(",", aConnectors.ToArray()).Length > 2000) || (string.Join(",", bConnectors.ToArray()).Length > 2000))
                return false;

            return true;
        }

        /// <summary>Create connectors for the test plan.</summary>
        /// <param name="testPlan">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> to create the connectors for.</param>
        private async System.Threading.Tasks.Task<System.Collections.Generic.List<(string, string)>> CreateConnectorsForTestPlan(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan, int index)
        {
            // These four values are declared outside the loop. A fiber whose threshold list is too
            // short, or holds null, keeps the value from the previous fiber, or 0.0 when no
            // earlier fiber set one.
            double sideAIL = 0.0;
            double sideBIL = 0.0;
            double sideAReflectance = 0.0;
            double sideBReflectance = 0.0;
            var connectors = new System.Collections.Generic.List<(string, string)>();
            // This is the same fiber selection as in CheckConnectorsAgainstFieldLimit; the two
            // must stay identical for the length check to cover the names written here.
            var connectedFibers = testPlan.WizardData.Equipment.FiberToCableBreakMap.Where(fiberToCableBreak => fiberToCableBreak.Value).Select(fiberToCableBreak => fiberToCableBreak.Key).Select(fiber => testPlan.WizardData.Equipment.Fibers.IndexOf(fiber)).Where(fiberIndex => fiberIndex < (testPlan.WizardData.CablesPerAssembly * testPlan.WizardData.FibersPerCable));

            foreach (int fiberIndex in connectedFibers)
            {
                // setup connectors
                if (fiberIndex < testPlan.WizardData.Assembly.SideA.ILThresholds.Count())
                {
                    // Thresholds are indexed by the fiber's position in Equipment.Fibers, and a
                    // position is read only when it lies inside the list.
                    if (testPlan.WizardData.Assembly.SideA.ILThresholds[fiberIndex] != null)
                    {
                        sideAIL = (double)testPlan.WizardData.Assembly.SideA.ILThresholds[fiberIndex]!;
                    }
                }

                if (fiberIndex < testPlan.WizardData.Assembly.SideB.ILThresholds.Count())
                {
                    if (testPlan.WizardData.Assembly.SideB.ILThresholds[fiberIndex] != null)
                    {
                        sideBIL = (double)testPlan.WizardData.Assembly.SideB.ILThresholds[fiberIndex]!;
                    }
                }

                if (fiberIndex < testPlan.WizardData.Assembly.SideA.RLThresholds.Count())
                {
                    if (testPlan.WizardData.Assembly.SideA.RLThresholds[fiberIndex] != null)
                    {
                        // Return-loss thresholds are stored as reflectance by negating them, so an
                        // RL threshold of 35 becomes a reflectance limit of -35. RL readings get
                        // the same sign flip in AddRLaResult, AddRLbResult and AddRLtotalResult.
                        sideAReflectance = -(double)testPlan.WizardData.Assembly.SideA.RLThresholds[fiberIndex]!;
                    }
                }

                if (fiberIndex < testPlan.WizardData.Assembly.SideB.RLThresholds.Count())
                {
                    if (testPlan.WizardData.Assembly.SideB.RLThresholds[fiberIndex] != null)
                    {
                        sideBReflectance = -(double)testPlan.WizardData.Assembly.SideB.RLThresholds[fiberIndex]!;
                    }
                }

                // Each fiber gets one connector per end, written at once, and the pair of names is
                // recorded for the DUT model.
                await WriteConnector(GetTestName(testPlan, index) + "-A" + fiberIndex.ToString(), sideAIL, sideAReflectance);
                await WriteConnector(GetTestName(testPlan, index) + "-B" + fiberIndex.ToString(), sideBIL, sideBReflectance);
                connectors.Add((GetTestName(testPlan, index) + "-A" + fiberIndex.ToString(), GetTestName(testPlan, index) + "-B" + fiberIndex.ToString()));
            }

            return connectors;
        }

        /// <summary>Write a single connector row to the database.</summary>
        /// <param name="name">The name of the connector to create.</param>
        /// <param name="ilLimit">The threshold to apply to the connector.</param>
        /// <param name="reflectanceLimit">The threshold to apply to the connector.</param>
        private async System.Threading.Tasks.Task WriteConnector(string name, double ilLimit, double reflectanceLimit)
        {
            // build connector parameters
            System.Data.SqlClient.SqlCommand addConnectorCommand = new System.Data.SqlClient.SqlCommand("dbo.CONNECTOR_Add_Connector", databaseConnection);
            // The single limit passed in is used as both the pass and the warning limit, for IL
            // and for reflectance alike.
            addConnectorCommand.CommandType = System.Data.CommandType.StoredProcedure;

            addConnectorCommand.Parameters.AddWithValue("@Con_Name", name);
            addConnectorCommand.Parameters.AddWithValue("@Con_ILPassLimit", ilLimit);
            addConnectorCommand.Parameters.AddWithValue("@Con_ILWarningLimit", ilLimit);
            addConnectorCommand.Parameters.AddWithValue("@Con_ReflectancePassLimit", reflectanceLimit);
            addConnectorCommand.Parameters.AddWithValue("@Con_ReflectanceWarningLimit", reflectanceLimit);
            addConnectorCommand.Parameters.AddWithValue("@Con_Remark", "Auto generated XNS connector- DO NOT CHANGE");

            // execute stored procedure
            try
            {
                await addConnectorCommand.ExecuteNonQueryAsync();
            }
            catch(System.Exception)
            {
                throw;
            }
            finally
            {
                addConnectorCommand.Dispose();
            }
        }

        /// <summary>Create a custom polarity type for the test plan.</summary>
        /// <param name="testPlan">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> to create the polarity type for.</param>
        private async System.Threading.Tasks.Task CreatePolarityForTestPlan(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan, int index)
        {
            // Builds a comma list of the mapping ids: [3,1,2] becomes "3,1,2," and the trailing
            // comma is removed below. An empty mapping leaves an empty string, and Substring(0,
            // -1) then throws ArgumentOutOfRangeException.
            string mapping = string.Empty;
            foreach(int id in testPlan.WizardData.Assembly.Polarity.Mapping)
            {
                mapping = mapping + id.ToString() + ",";
            }

            // build test parameters
            System.Data.SqlClient.SqlCommand addPolarityCommand = new System.Data.SqlClient.SqlCommand("dbo.POLARITYTYPE_Add_CustomType", databaseConnection);
            addPolarityCommand.CommandType = System.Data.CommandType.StoredProcedure;

            // The polarity type gets the name from GetPolarityName, and the DUT model is sent that
            // same name as @Pt_Name.
            addPolarityCommand.Parameters.AddWithValue("@Pt_Name", GetPolarityName(testPlan, index));
            addPolarityCommand.Parameters.AddWithValue("@Pt_Mapping", mapping.Substring(0, mapping.Length - 1));

            // execute stored procedure
            try
            {
                await addPolarityCommand.ExecuteNonQueryAsync();
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                addPolarityCommand.Dispose();
            }
        }

        /// <summary>Create a DUT for the test plan.</summary>
        /// <param name="testPlan">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> to create the DUT for.</param>
        private async System.Threading.Tasks.Task CreateDUTForTestPlan(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan, int index, System.Collections.Generic.List<(string, string)> connectors, bool testPolarity)
        {
            // build dut parameters
            System.Data.SqlClient.SqlCommand addDUTCommand = new System.Data.SqlClient.SqlCommand("dbo.DUTMODEL_Add_DUTModel", databaseConnection);
            // Runs after the connectors and any polarity type have been written, because it passes
            // their names.
            addDUTCommand.CommandType = System.Data.CommandType.StoredProcedure;

            addDUTCommand.Parameters.AddWithValue("@Dtm_PartNumber", GetDUTName(testPlan, index));
            addDUTCommand.Parameters.AddWithValue("@Dtm_Description", "XNS DUT");
            addDUTCommand.Parameters.AddWithValue("@Dtm_Manufacturer", string.Empty);
            addDUTCommand.Parameters.AddWithValue("@Dtm_Mode", GetDUTMode(testPlan));
            addDUTCommand.Parameters.AddWithValue("@Cab_Length", GetMaxDUTLength(testPlan));
            addDUTCommand.Parameters.AddWithValue("@Cab_DeviceType", GetCableDeviceType(testPlan));
            addDUTCommand.Parameters.AddWithValue("@Cab_MandrelFree", 1);
            // @NbOfFibers is the full count from the plan's dimensions, whatever number of fibers
            // were selected and given connectors.
            addDUTCommand.Parameters.AddWithValue("@NbOfFibers", testPlan.WizardData.FibersPerCable * testPlan.WizardData.CablesPerAssembly);
            // The first connector pair supplies the starting and ending connector names; First
            // throws InvalidOperationException when no fiber was selected.
            addDUTCommand.Parameters.AddWithValue("@Starting_Con_Name", connectors.First().Item1);
            addDUTCommand.Parameters.AddWithValue("@Ending_Con_Name", connectors.First().Item2);
            addDUTCommand.Parameters.AddWithValue("@Dtm_Remark", "Auto generated DUT- DO NOT CHANGE");
            addDUTCommand.Parameters.AddWithValue("@Dtm_NbOfCables", testPlan.WizardData.CablesPerAssembly);

            // @Pt_Name is sent only when polarity is tested, the same condition under which
            // CreateTestForTestPlan writes the polarity type.
            if (testPolarity)
            {
                addDUTCommand.Parameters.AddWithValue("@Pt_Name", GetPolarityName(testPlan, index));
            }

            // The full A-side and B-side name lists go in as comma lists; their lengths were
            // checked against 2000 characters before any write ran.
            addDUTCommand.Parameters.AddWithValue("@ConAs", GetConnectorsDatabaseText(connectors, true));
            addDUTCommand.Parameters.AddWithValue("@ConBs", GetConnectorsDatabaseText(connectors, false));

            // execute stored procedure
            try
            {
                await addDUTCommand.ExecuteNonQueryAsync();
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                addDUTCommand.Dispose();
            }
        }

        /// <summary>Create all wavelengths for the test plan.</summary>
        /// <param name="testPlan">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> to create the wavelengths for.</param>
        /// <param name="testID">The test to create the wavelengths for.</param>
        private async System.Threading.Tasks.Task CreateTestWavelengthsForTestPlan(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan, int testID)
        {
            // Each enabled wavelength is written in metres as a decimal, so 850 nm is 0.00000085
            // and 1625 nm is 0.000001625. GetExistingFiberResults multiplies by 1e9 to turn these
            // back into whole nanometres, and GetWavelengthsForTestPlan uses the same six flags in
            // the same order.
            if(testPlan.WizardData.TestWavelength850)
                await WriteWavelength(testID, 0.00000085M);

            if (testPlan.WizardData.TestWavelength1300)
                await WriteWavelength(testID, 0.0000013M);

            if (testPlan.WizardData.TestWavelength1310)
                await WriteWavelength(testID, 0.00000131M);

            if (testPlan.WizardData.TestWavelength1490)
                await WriteWavelength(testID, 0.00000149M);

            if (testPlan.WizardData.TestWavelength1550)
                await WriteWavelength(testID, 0.00000155M);

            if (testPlan.WizardData.TestWavelength1625)
                await WriteWavelength(testID, 0.000001625M);
        }

        /// <summary>Write a single wavelength row to the database.</summary>
        /// <param name="testID">The test to add the wavelength row for.</param>
        /// <param name="wavelength">The wavelength value to write.</param>
        private async System.Threading.Tasks.Task WriteWavelength(int testID, decimal wavelength)
        {
            // build wavelength parameters
            System.Data.SqlClient.SqlCommand addWavelengthCommand = new System.Data.SqlClient.SqlCommand("dbo.TEST_Add_WaveLengthToTest", databaseConnection);
            // Each call writes one row linking a wavelength value to the id returned by
            // dbo.TEST_Add_Test.
            addWavelengthCommand.CommandType = System.Data.CommandType.StoredProcedure;

            addWavelengthCommand.Parameters.AddWithValue("@Tst_Id", testID);
            addWavelengthCommand.Parameters.AddWithValue("@Wvl_Value", wavelength);

            // execute stored procedure
            try
            {
                await addWavelengthCommand.ExecuteNonQueryAsync();
            }
            catch(System.Exception)
            {
                throw;
            }
            finally
            {
                addWavelengthCommand.Dispose();
            }
        }

        /// <summary>Check if results already exist for the given DUT.</summary>
        /// <param name="testID">test id value.</param>
        /// <param name="serialNumber">DUT serial number.</param>
        private async System.Threading.Tasks.Task<bool> CheckIfResultsExistForDUT(int testID, string serialNumber)
        {
            // build parameters
            System.Data.SqlClient.SqlCommand checkResultsExistCommand = new System.Data.SqlClient.SqlCommand("dbo.DUTRESULT_Check_IfExist", databaseConnection);
            // The whole serial number is sent as the fixed part, with an empty increment part.
            checkResultsExistCommand.CommandType = System.Data.CommandType.StoredProcedure;

            checkResultsExistCommand.Parameters.AddWithValue("@Tst_Id", testID);
            checkResultsExistCommand.Parameters.AddWithValue("@dum_FixSerialNr", serialNumber);
            checkResultsExistCommand.Parameters.AddWithValue("@dum_IncrSerialNr", string.Empty);

            // @ResultState starts at -1 and the procedure's output replaces it. Only the value 4
            // counts as existing results; -1 or any other value makes the caller build fresh fiber
            // results.
            var resultState = new System.Data.SqlClient.SqlParameter("@ResultState", System.Data.SqlDbType.Int);
            resultState.Direction = System.Data.ParameterDirection.InputOutput;
            resultState.Value = -1;
            checkResultsExistCommand.Parameters.Add(resultState);

            // execute stored procedure
            try
            {
                await checkResultsExistCommand.ExecuteNonQueryAsync();

                return (int)checkResultsExistCommand.Parameters["@ResultState"].Value == 4;
            }
            catch(System.Exception)
            {
                throw;
            }
            finally
            {
                checkResultsExistCommand.Dispose();
            }
        }

        /// <summary>Get the DUT results id for an existing DUT.</summary>
        /// <param name="testID">test id value.</param>
        /// <param name="serialNumber">DUT serial number.</param>
        private async System.Threading.Tasks.Task<int> GetExistingDUTResultsID(int testID, string serialNumber)
        {
            // build parameters
            System.Data.SqlClient.SqlCommand getResultsDetailsCommand = new System.Data.SqlClient.SqlCommand("dbo.DUTRESULT_Get_Details", databaseConnection);
            // Only called after CheckIfResultsExistForDUT returned true; column 0 of the first row
            // is taken as the DUT measurement id.
            getResultsDetailsCommand.CommandType = System.Data.CommandType.StoredProcedure;

            getResultsDetailsCommand.Parameters.AddWithValue("@Tst_Id", testID);
            getResultsDetailsCommand.Parameters.AddWithValue("@dum_FixSerialNr", serialNumber);
            getResultsDetailsCommand.Parameters.AddWithValue("@dum_IncrSerialNr", string.Empty);

            // execute stored procedure
            try
            {
                var dataReader = await getResultsDetailsCommand.ExecuteReaderAsync();

                await dataReader.ReadAsync();
                int measurementID = dataReader.GetInt32(0);
                // Closed before returning so the connection is free for the next command.
                dataReader.Close();
                return measurementID;
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                getResultsDetailsCommand.Dispose();
            }
        }

        /// <summary>Get existing fiber results for the given DUT measurement.</summary>
        /// <param name="dutMeasurementID">DUT measurement id value.</param>
        private async System.Threading.Tasks.Task<System.Collections.Generic.List<FiberResult>> GetExistingFiberResults(int dutMeasurementID)
        {
            // Each row becomes one FiberResult read by column positions 0 to 21, so the columns
            // returned by dbo.DUTRESULT_Get_FibMeaDetails must come in the order of the
            // assignments below. NULL columns become null properties.
            var fiberResults = new System.Collections.Generic.List<FiberResult>();

            // build parameters
            System.Data.SqlClient.SqlCommand getFiberResultsDetailsCommand = new System.Data.SqlClient.SqlCommand("dbo.DUTRESULT_Get_FibMeaDetails", databaseConnection);
            getFiberResultsDetailsCommand.CommandType = System.Data.CommandType.StoredProcedure;

            getFiberResultsDetailsCommand.Parameters.AddWithValue("@Dum_Id", dutMeasurementID);

            // execute stored procedure
            try
            {
                var dataReader = await getFiberResultsDetailsCommand.ExecuteReaderAsync();

                while (await dataReader.ReadAsync())
                {
                    int fiber = dataReader.GetInt32(0);
                    // Stored wavelengths are decimal metres, and multiplying by 1e9 and truncating
                    // gives whole nanometres, so 0.00000131 becomes 1310. This must produce the
                    // same integers as GetWavelengthsForTestPlan so that
                    // AddTestResultsToFiberResults can match readings to entries.
                    int wavelength = (int)(dataReader.GetDecimal(1) * 1000000000M);
                    var fiberResult = new FiberResult(fiber, wavelength)
                    {
                        IL = dataReader.IsDBNull(2) ? null : (double)dataReader.GetDecimal(2),
                        ILa = dataReader.IsDBNull(3) ? null : (double)dataReader.GetDecimal(3),
                        ILb = dataReader.IsDBNull(4) ? null : (double)dataReader.GetDecimal(4),
                        Reflectance = dataReader.IsDBNull(5) ? null : (double)dataReader.GetDecimal(5),
                        ReflectanceA = dataReader.IsDBNull(6) ? null : (double)dataReader.GetDecimal(6),
                        ReflectanceB = dataReader.IsDBNull(7) ? null : (double)dataReader.GetDecimal(7),
                        ILStatus = dataReader.IsDBNull(8) ? null : (EStatus)dataReader.GetInt32(8),
                        ILaStatus = dataReader.IsDBNull(9) ? null : (EStatus)dataReader.GetInt32(9),
                        ILbStatus = dataReader.IsDBNull(10) ? null : (EStatus)dataReader.GetInt32(10),
                        ReflectanceStatus = dataReader.IsDBNull(11) ? null : (EStatus)dataReader.GetInt32(11),
                        ReflectanceAStatus = dataReader.IsDBNull(12) ? null : (EStatus)dataReader.GetInt32(12),
                        ReflectanceBStatus = dataReader.IsDBNull(13) ? null : (EStatus)dataReader.GetInt32(13),
                        DUTLength = dataReader.IsDBNull(14) ? null : (double)dataReader.GetDecimal(14),
                        ReflectanceC = dataReader.IsDBNull(15) ? null : (double)dataReader.GetDecimal(15),
                        ReflectanceCStatus = dataReader.IsDBNull(16) ? null : dataReader.GetInt32(16),
                        ReflectanceCDistance = dataReader.IsDBNull(17) ? null : (double)dataReader.GetDecimal(17),
                        ORL = dataReader.IsDBNull(18) ? null : (double)dataReader.GetDecimal(18),
                        ORLStatus = dataReader.IsDBNull(19) ? null : dataReader.GetInt32(19),
                        Polarity = dataReader.IsDBNull(20) ? null : dataReader.GetInt32(20),
                        PolarityConnection = dataReader.IsDBNull(21) ? null : dataReader.GetInt32(21),
                    };
                    fiberResults.Add(fiberResult);
                }

                // Closed only after every row has been read into the list.
                dataReader.Close();
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                getFiberResultsDetailsCommand.Dispose();
            }

            return fiberResults;
        }

        /// <summary>Write all fiber results for a given measurement id.</summary>
        /// <param name="fiberResults">New fiber results to write.</param>
        /// <param name="measurementID">DUT measurement id value.</param>
        private async System.Threading.Tasks.Task WriteFiberResults(System.Collections.Generic.List<FiberResult> fiberResults, int measurementID)
        {
            // build parameters
            System.Data.SqlClient.SqlCommand writeFiberResultCommand = new System.Data.SqlClient.SqlCommand("dbo.DUTRESULT_Add_FiberMea", databaseConnection);
            // One command is prepared once with all parameter names and SQL types. It is then
            // reused for every result by overwriting the values, so each row is a separate
            // execution of dbo.DUTRESULT_Add_FiberMea.
            writeFiberResultCommand.CommandType = System.Data.CommandType.StoredProcedure;

            writeFiberResultCommand.Parameters.Add("@fim_IL", System.Data.SqlDbType.Decimal);
            writeFiberResultCommand.Parameters.Add("@fim_ILEndA", System.Data.SqlDbType.Decimal);
            writeFiberResultCommand.Parameters.Add("@fim_ILEndB", System.Data.SqlDbType.Decimal);
            writeFiberResultCommand.Parameters.Add("@fim_Reflectance", System.Data.SqlDbType.Decimal);
            writeFiberResultCommand.Parameters.Add("@fim_ReflectanceEndA", System.Data.SqlDbType.Decimal);
            writeFiberResultCommand.Parameters.Add("@fim_ReflectanceEndB", System.Data.SqlDbType.Decimal);
            writeFiberResultCommand.Parameters.Add("@fim_ILStatus", System.Data.SqlDbType.Int);
            writeFiberResultCommand.Parameters.Add("@fim_ILEndAStatus", System.Data.SqlDbType.Int);
            writeFiberResultCommand.Parameters.Add("@fim_ILEndBStatus", System.Data.SqlDbType.Int);
            writeFiberResultCommand.Parameters.Add("@fim_ReflectanceStatus", System.Data.SqlDbType.Int);
            writeFiberResultCommand.Parameters.Add("@fim_ReflectanceEndAStatus", System.Data.SqlDbType.Int);
            writeFiberResultCommand.Parameters.Add("@fim_ReflectanceEndBStatus", System.Data.SqlDbType.Int);
            writeFiberResultCommand.Parameters.Add("@fim_dum_id", System.Data.SqlDbType.Int);
            writeFiberResultCommand.Parameters.Add("@wvl_Value", System.Data.SqlDbType.Decimal);
            writeFiberResultCommand.Parameters.Add("@fib_SequenceNr", System.Data.SqlDbType.Int);
            writeFiberResultCommand.Parameters.Add("@fim_DUTLength", System.Data.SqlDbType.Decimal);
            writeFiberResultCommand.Parameters.Add("@Fim_ReflectanceC", System.Data.SqlDbType.Decimal);
            writeFiberResultCommand.Parameters.Add("@Fim_ReflectanceCStatus", System.Data.SqlDbType.Int);
            writeFiberResultCommand.Parameters.Add("@Fim_ReflectanceCDistance", System.Data.SqlDbType.Decimal);
            writeFiberResultCommand.Parameters.Add("@Fim_ORL", System.Data.SqlDbType.Decimal);
            writeFiberResultCommand.Parameters.Add("@Fim_ORLStatus", System.Data.SqlDbType.Int);
            writeFiberResultCommand.Parameters.Add("@fim_Polarity", System.Data.SqlDbType.Int);
            writeFiberResultCommand.Parameters.Add("@fim_PolarityConnection", System.Data.SqlDbType.Int);

            // execute stored procedures for each result
            foreach (var result in fiberResults)
            {
                // Every parameter is reassigned on each pass, so no value from one fiber carries
                // into the next row.
                writeFiberResultCommand.Parameters["@fim_IL"].Value = result.IL;
                writeFiberResultCommand.Parameters["@fim_ILEndA"].Value = result.ILa;
                writeFiberResultCommand.Parameters["@fim_ILEndB"].Value = result.ILb;
                writeFiberResultCommand.Parameters["@fim_Reflectance"].Value = result.Reflectance;
                writeFiberResultCommand.Parameters["@fim_ReflectanceEndA"].Value = result.ReflectanceA;
                writeFiberResultCommand.Parameters["@fim_ReflectanceEndB"].Value = result.ReflectanceB;
                writeFiberResultCommand.Parameters["@fim_ILStatus"].Value = result.ILStatus;
                writeFiberResultCommand.Parameters["@fim_ILEndAStatus"].Value = result.ILaStatus;
                writeFiberResultCommand.Parameters["@fim_ILEndBStatus"].Value = result.ILbStatus;
                writeFiberResultCommand.Parameters["@fim_ReflectanceStatus"].Value = result.ReflectanceStatus;
                writeFiberResultCommand.Parameters["@fim_ReflectanceEndAStatus"].Value = result.ReflectanceAStatus;
                writeFiberResultCommand.Parameters["@fim_ReflectanceEndBStatus"].Value = result.ReflectanceBStatus;
                // All rows are tied to the measurement id just created by
                // CreateDUTMeasurementForTest.
                writeFiberResultCommand.Parameters["@fim_dum_id"].Value = measurementID;
                // Nanometres go back to metres for the decimal column, so 1550 / 1e9 = 0.00000155.
                // The division is done in float.
                writeFiberResultCommand.Parameters["@wvl_Value"].Value = result.Wavelength / 1e9f;
                writeFiberResultCommand.Parameters["@fib_SequenceNr"].Value = result.FiberNumber;
                writeFiberResultCommand.Parameters["@fim_DUTLength"].Value = result.DUTLength;
                writeFiberResultCommand.Parameters["@Fim_ReflectanceC"].Value = result.ReflectanceC;
                writeFiberResultCommand.Parameters["@Fim_ReflectanceCStatus"].Value = result.ReflectanceCStatus;
                writeFiberResultCommand.Parameters["@Fim_ReflectanceCDistance"].Value = result.ReflectanceCDistance;
                writeFiberResultCommand.Parameters["@Fim_ORL"].Value = result.ORL;
                writeFiberResultCommand.Parameters["@Fim_ORLStatus"].Value = result.ORLStatus;
                writeFiberResultCommand.Parameters["@fim_Polarity"].Value = result.Polarity;
                writeFiberResultCommand.Parameters["@fim_PolarityConnection"].Value = result.PolarityConnection;

                // No transaction wraps the loop, so rows already written stay in place when a
                // later row fails. The command is disposed before the exception is rethrown, and
                // after the loop on success.
                try
                {
                    await writeFiberResultCommand.ExecuteNonQueryAsync();
                }
                catch (System.Exception)
                {
                    writeFiberResultCommand.Dispose();
                    throw;
                }
            }

            writeFiberResultCommand.Dispose();
        }
 
        /// <summary>Create a measurement for the DUT test.</summary>
        /// <param name="testPlan">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> to get the results for.</param>
        /// <param name="testID">The test id to get the results for.</param>
        /// <param name="fiberResults">The results to create the measurement for.</param>
        private async System.Threading.Tasks.Task<int> CreateDUTMeasurementForTest(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan, int testID, System.Collections.Generic.List<FiberResult> fiberResults, Cybevel.TestPlanAutomation.TestPlans.Results.ServerRLMResults ServerRLMResults)
        {
            // build measurement parameters
            System.Data.SqlClient.SqlCommand createDUTMeasurementCommand = new System.Data.SqlClient.SqlCommand("dbo.DUTRESULT_Add_DUTMea", databaseConnection);
            // The measurement date is the local clock at the time of writing, not a time carried
            // in the results.
            createDUTMeasurementCommand.CommandType = System.Data.CommandType.StoredProcedure;

            createDUTMeasurementCommand.Parameters.AddWithValue("@dum_MeasurementDate", System.DateTime.Now);
            // The global status is evaluated over the merged fiber list, including values carried
            // over from an earlier measurement.
            createDUTMeasurementCommand.Parameters.AddWithValue("@dum_GlobalTestStatus", EvaluateOverallTestStatusForTest(testPlan, fiberResults));

            // An Operator custom field fills the operator name and is left out of the spare fields
            // below; without one, an empty name is sent.
            if(ServerRLMResults.CustomFields.ContainsKey("Operator"))
            {
                createDUTMeasurementCommand.Parameters.AddWithValue("@dum_OperatorName", ServerRLMResults.CustomFields["Operator"]);
            }
            else
            {
                createDUTMeasurementCommand.Parameters.AddWithValue("@dum_OperatorName", string.Empty);
            }

            createDUTMeasurementCommand.Parameters.AddWithValue("@dum_WorkStationId", ServerRLMResults.DeviceSerialNumber);

            // Up to three custom fields other than Operator become spare title/value pairs, in the
            // order the dictionary's Keys yields them; further fields are dropped. Example: fields
            // Operator, Line and Shift give SpareTitle1=Line and SpareTitle2=Shift with their
            // values, and slot 3 is filled empty by the next loop.
            var customFieldKeys = ServerRLMResults.CustomFields.Keys.Where(key => key != "Operator").ToList().Take(3).ToList();

            for (int i = 0; (i < customFieldKeys.Count) && (i < 3); i++)
            {
                createDUTMeasurementCommand.Parameters.AddWithValue("@dum_SpareTitle" + (i + 1).ToString(), customFieldKeys[i]);
                createDUTMeasurementCommand.Parameters.AddWithValue("@dum_SpareField" + (i + 1).ToString(), ServerRLMResults.CustomFields[customFieldKeys[i]]);
            }

            // Pads the remaining spare slots with empty strings so all six spare parameters are
            // always supplied.
            for (int i = customFieldKeys.Count; i < 3; i++)
            {
                createDUTMeasurementCommand.Parameters.AddWithValue("@dum_SpareTitle" + (i + 1).ToString(), string.Empty);
                createDUTMeasurementCommand.Parameters.AddWithValue("@dum_SpareField" + (i + 1).ToString(), string.Empty);
            }

            // The DUT serial number is split at its last hyphen into fixed and incremental parts.
            // ABC-12-7 gives fixed ABC-12 and increment 7, and ABC- gives ABC with an empty
            // increment. ABC, which has no hyphen, is sent whole with an empty increment.
            int index = ServerRLMResults.DUTSerialNumber.LastIndexOf('-');

            if (index == -1)
            {
                createDUTMeasurementCommand.Parameters.AddWithValue("@dum_FixSerialNr", ServerRLMResults.DUTSerialNumber);
                createDUTMeasurementCommand.Parameters.AddWithValue("@dum_IncrSerialNr", string.Empty);
            }
            else
            {
                createDUTMeasurementCommand.Parameters.AddWithValue("@dum_FixSerialNr", ServerRLMResults.DUTSerialNumber.Substring(0, index));

                if (index == (ServerRLMResults.DUTSerialNumber.Length - 1))
                {
                    createDUTMeasurementCommand.Parameters.AddWithValue("@dum_IncrSerialNr", string.Empty);
                }
                else
                {
                    createDUTMeasurementCommand.Parameters.AddWithValue("@dum_IncrSerialNr", ServerRLMResults.DUTSerialNumber.Substring(index + 1));
                }
            }
           
            createDUTMeasurementCommand.Parameters.AddWithValue("@dum_tst_id", testID);

            // @NewId starts at -1, and its value after execution is returned as the measurement id
            // used for the fiber rows and the hardware row.
            var pnew_id = new System.Data.SqlClient.SqlParameter("@NewId", System.Data.SqlDbType.Int);
            pnew_id.Direction = System.Data.ParameterDirection.InputOutput;
            pnew_id.Value = -1;
            createDUTMeasurementCommand.Parameters.Add(pnew_id);

            // execute stored procedure
            try
            {
                await createDUTMeasurementCommand.ExecuteNonQueryAsync();

                return (int)createDUTMeasurementCommand.Parameters["@NewId"].Value;
            }
            catch(System.Exception)
            {
                throw;
            }
            finally
            {
                createDUTMeasurementCommand.Dispose();
            }
        }

        /// <summary>Create a hardware value for the DUT test.</summary>
        /// <param name="measurementID">The measurement id to create the hardware row for.</param>
        /// <param name="ServerRLMResults">The <see cref="Cybevel.TestPlanAutomation.TestPlans.Results.ServerRLMResults"/> to get the serial numbers from.</param>
        private async System.Threading.Tasks.Task<int> CreateHardwareForDUTMeasurement(int measurementID, Cybevel.TestPlanAutomation.TestPlans.Results.ServerRLMResults ServerRLMResults)
        {
            // build measurement parameters
            System.Data.SqlClient.SqlCommand createHardwareCommand = new System.Data.SqlClient.SqlCommand("dbo.DUTRESULT_Add_Hardware", databaseConnection);
            // The DUT switch serial is the device serial number with -Switch appended, so D100
            // becomes D100-Switch; the RM switch serial is sent empty.
            createHardwareCommand.CommandType = System.Data.CommandType.StoredProcedure;

            createHardwareCommand.Parameters.AddWithValue("@DutSwitchSerialNumber", ServerRLMResults.DeviceSerialNumber + "-Switch");
            createHardwareCommand.Parameters.AddWithValue("@RmSwitchSerialNumber", string.Empty);
            createHardwareCommand.Parameters.AddWithValue("@dum_id", measurementID);
            // @hdc_id starts at -1, and its value after execution is returned.
            var hdc_Id = new System.Data.SqlClient.SqlParameter("@hdc_id", System.Data.SqlDbType.Int);
            hdc_Id.Direction = System.Data.ParameterDirection.InputOutput;
            hdc_Id.Value = -1;
            createHardwareCommand.Parameters.Add(hdc_Id);

            // execute stored procedure
            try
            {
                await createHardwareCommand.ExecuteNonQueryAsync();

                return (int)createHardwareCommand.Parameters["@hdc_id"].Value;
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                createHardwareCommand.Dispose();
            }
        }

        /// <summary>Open the SQL connection.</summary>
        /// <param name="authenticationMode">The authentication mode to use.</param>
        /// <param name="sqlCredentialService">The SQL credentials to use.</param>
        private async System.Threading.Tasks.Task OpenConnectionAsync(EAuthenticationMode authenticationMode, ISqlCredentialService sqlCredentialService)
        {
            // Each call builds a new SqlConnection and stores it in databaseConnection, replacing
            // whatever the field held, and every helper then uses that connection. The parameters
            // shadow the fields of the same names, and the callers pass those fields.
            System.Data.SqlClient.SqlCredential? sqlCredential = null;
            System.Data.SqlClient.SqlTransaction SetupDatabaseTransaction = null;
            System.Data.SqlClient.SqlCommand SetAConnectorsLengthCommand = null;
            System.Data.SqlClient.SqlCommand SetBConnectorsLengthCommand = null;
            System.Data.SqlClient.SqlCommand SetTestNameLengthCommand = null;

            System.Data.SqlClient.SqlConnectionStringBuilder SqlConnectionStringBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder()
            {
                ["Data Source"] = server,
                ["Initial Catalog"] = database,
            };

            // Windows Authentication sets Integrated Security to SSPI. Otherwise no login goes
            // into the connection string, and the SqlCredential from the service is attached to
            // the connection instead.
            if (authenticationMode == EAuthenticationMode.WindowsAuthentication)
            {
                SqlConnectionStringBuilder["Integrated Security"] = "SSPI";
            }

            databaseConnection = new System.Data.SqlClient.SqlConnection(SqlConnectionStringBuilder.ConnectionString);

            if (authenticationMode == EAuthenticationMode.SQLServerAuthentication)
            {
                // The credential is fetched at every open, so a service swapped in by
                // MigrateSqlCredentialServiceAsync takes effect on the next send.
                sqlCredential = await sqlCredentialService.GetCredentialAsync();
                databaseConnection.Credential = sqlCredential;
            }

            try
            {
                await databaseConnection.OpenAsync();

                // The three ALTER TABLE statements run in one transaction, so they are committed
                // or rolled back together. They set Dtm_ConAs and Dtm_ConBs to varchar(2000), the
                // limit CheckConnectorsAgainstFieldLimit enforces, and Tst_Name to char(150). They
                // run on every open, TestConnectionAsync included.
                SetupDatabaseTransaction = databaseConnection.BeginTransaction();

                SetAConnectorsLengthCommand = new System.Data.SqlClient.SqlCommand(
                    "ALTER TABLE dbo.TDutModel ALTER COLUMN Dtm_ConAs varchar(2000);",
                    databaseConnection,
                    SetupDatabaseTransaction
                );

                SetBConnectorsLengthCommand = new System.Data.SqlClient.SqlCommand(
                    "ALTER TABLE dbo.TDutModel ALTER COLUMN Dtm_ConBs varchar(2000);",
                    databaseConnection,
                    SetupDatabaseTransaction
                );

                SetTestNameLengthCommand = new System.Data.SqlClient.SqlCommand(
                    "ALTER TABLE dbo.TTestTemplate ALTER COLUMN Tst_Name char(150);",
                    databaseConnection,
                    SetupDatabaseTransaction
                );

                await SetAConnectorsLengthCommand.ExecuteNonQueryAsync();
                await SetBConnectorsLengthCommand.ExecuteNonQueryAsync();
                await SetTestNameLengthCommand.ExecuteNonQueryAsync();

                SetupDatabaseTransaction.Commit();
            }
            catch (System.Exception)
            {
                // On any failure the setup transaction, if it was started, is rolled back. An
                // error from the rollback itself is swallowed so that the original exception is
                // the one rethrown.
                if (SetupDatabaseTransaction != null)
                {
                    try { SetupDatabaseTransaction.Rollback(); } catch (System.Exception) { }
                }
                throw;
            }
            finally
            {
                // The credential's SecureString password is disposed once the open attempt is
                // over, whether it succeeded or not. The transaction and the three commands are
                // disposed here too, leaving only the open connection for the callers.
                sqlCredential?.Password.Dispose();
                SetupDatabaseTransaction?.Dispose();
                SetAConnectorsLengthCommand?.Dispose();
                SetBConnectorsLengthCommand?.Dispose();
                SetTestNameLengthCommand?.Dispose();
            }
        }

        /// <summary>Close the SQL connection.</summary>
        private void CloseConnection()
        {
            // Closing only when the state is Open lets callers' finally blocks call this even when
            // opening did not complete.
            if (databaseConnection.State == System.Data.ConnectionState.Open)
            {
                databaseConnection.Close();
            }
        }

        /// <summary>Convert the given <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> core size value to a database field.</summary>
        private int GetDUTMode(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan)
        {
            // Maps the core size to a database mode code: SingleMode 1, Multimode50 2,
            // Multimode62_5 3. Any other value throws NotImplementedException, which stops
            // CreateDUTForTestPlan after the connectors are written but before the DUT row.
            switch (testPlan.CableCoreSize)
            {
                case Cybevel.TestPlanAutomation.TestPlans.ECableCoreSize.SingleMode:
                    return 1;
                case Cybevel.TestPlanAutomation.TestPlans.ECableCoreSize.Multimode50:
                    return 2;
                case Cybevel.TestPlanAutomation.TestPlans.ECableCoreSize.Multimode62_5:
                    return 3;
                default:
                    throw new System.NotImplementedException("Unrecognized core size.");
            }
        }

        /// <summary>Convert the given <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> assembly length value to a database field.</summary>
        private int GetMaxDUTLength(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan)
        {
            // AssemblyLength strings map to the values 100, 500, 1500 and 4000 sent as
            // @Cab_Length; an unrecognised string throws NotImplementedException.
            switch (testPlan.WizardData.AssemblyLength)
            {
                case "ASSEMBLY_LENGTH__LT_100_M":
                    return 100;
                case "ASSEMBLY_LENGTH__LT_500_M":
                    return 500;
                case "ASSEMBLY_LENGTH__LT_1500_M":
                    return 1500;
                case "ASSEMBLY_LENGTH__LT_4000_M":
                    return 4000;
                default:
                    throw new System.NotImplementedException("Unrecognized assembly length mode.");
            }
        }

        /// <summary>Convert the given <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> cable configuration to a database field.</summary>
        private int GetCableDeviceType(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan)
        {
            // The device type depends on TestPlanTemplateID and on whether the assembly has more
            // than one cable. Template 1 gives 1, or 3 with several cables; template 2 gives 2 and
            // throws with several cables. Template 3 gives 4, or 6; template 4 gives 5 and throws
            // with several cables; any other id throws NotImplementedException.
            switch (testPlan.TestPlanTemplateID)
            {
                case 1:
                    if (testPlan.WizardData.CablesPerAssembly > 1)
                    {
                        return 3;
                    }
                    else
                    {
                        return 1;
                    }
                case 2:
                    if (testPlan.WizardData.CablesPerAssembly > 1)
                    {
                        throw new System.NotImplementedException("Multi cable duplex not implemented.");
                    }
                    else
                    {
                        return 2;
                    }
                case 3:
                    if (testPlan.WizardData.CablesPerAssembly > 1)
                    {
                        return 6;
                    }
                    else
                    {
                        return 4;
                    }
                case 4:
                    if (testPlan.WizardData.CablesPerAssembly > 1)
                    {
                        throw new System.NotImplementedException("Multi cable fanout not implemented.");
                    }
                    else
                    {
                        return 5;
                    }
                default:
                    throw new System.NotImplementedException("Unrecognized cable device type.");
            }
        }

        /// <summary>Get a comma separated list of connector names from a <see cref="List{(string, string)}"/> from the generated connectors.</summary>
        /// <param name="connectors">The <see cref="List{(string, string)}"/> of connector names to convert.</param>
        /// <param name="getConnectorAs">Connector A or Connector B names.</param>
        private string GetConnectorsDatabaseText(System.Collections.Generic.List<(string, string)> connectors, bool getConnectorAs)
        {
            // Item1 holds the A-end name and Item2 the B-end name, so pairs (X-A0, X-B0) and
            // (X-A1, X-B1) give X-A0,X-A1 for the A side. The trailing comma is cut at the end. An
            // empty list would make Substring(0, -1) throw, but CreateDUTForTestPlan has already
            // failed at First in that case.
            string connectorNames = string.Empty;
            foreach((string, string) connectorEndNames in connectors)
            {
                if (getConnectorAs)
                {
                    connectorNames = connectorNames + connectorEndNames.Item1 +",";
                }
                else
                {
                    connectorNames = connectorNames + connectorEndNames.Item2 + ",";
                }
            }

            return connectorNames.Substring(0, connectorNames.Length - 1);
        }

        /// <summary>Convert the given <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> connector configuration to a database field.</summary>
        private int GetTestType(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan)
        {
            // MTJConfiguration strings map to test type codes 1 to 4 in the order listed. Any
            // other value throws NotImplementedException before the test row is written.
            switch (testPlan.WizardData.Equipment.MTJConfiguration)
            {
                case "MTJ__SINGLE_END_A_THEN_END_B":
                    return 1;
                case "MTJ__DOUBLE":
                    return 2;
                case "MTJ__SINGLE_END_A":
                    return 3;
                case "MTJ__SINGLE_END_B":
                    return 4;
                default:
                    throw new System.NotImplementedException("Unrecognized MTJ configuration.");
            }
        }

        /// <summary>Check if the test plan is doing IL measurements and set database type accordingly.</summary>
        /// <param name="testPlan">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> to check.</param>
        private int GetTestIL(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan)
        {
            // Returns -1 when any of the three IL options is enabled and 0 otherwise;
            // GetTestReflectance and GetTestPolarity use the same -1/0 encoding.
            if (testPlan.WizardData.Assembly.InsertionLossSideA || testPlan.WizardData.Assembly.InsertionLossSideB || testPlan.WizardData.Assembly.InsertionLossTotal)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>Check if the test plan is doing RL measurements and set database type accordingly.</summary>
        /// <param name="testPlan">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> to check.</param>
        private int GetTestReflectance(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan)
        {
            // Same encoding as GetTestIL, applied to the three return-loss options.
            if (testPlan.WizardData.Assembly.ReturnLossSideA || testPlan.WizardData.Assembly.ReturnLossSideB || testPlan.WizardData.Assembly.ReturnLossTotal)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>Check if the test plan is doing polarity tests and set database type accordingly.</summary>
        /// <param name="testPlan">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> to check.</param>
        private int GetTestPolarity(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan)
        {
            // The same flag decides whether CreateTestForTestPlan writes a polarity type and
            // whether the DUT model gets @Pt_Name.
            if(testPlan.WizardData.Assembly.TestPolarity)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>Get a comma separated list of secondary switch channels from the test plan.</summary>
        /// <param name="testPlan">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> to get the channels from.</param>
        private string GetSecondarySwitchChannelsText(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan)
        {
            // Joins Switch2Channels with commas, for example 1,2,5, and removes the trailing
            // comma; an empty channel list makes Substring throw ArgumentOutOfRangeException.
            string channels = string.Empty;

            foreach (int channel in testPlan.WizardData.Equipment.Switch2Channels.Cast<int>())
            {
                channels = channels + channel.ToString() + ",";
            }

            return channels.Substring(0, channels.Length - 1);
        }

        /// <summary>Get the test name for the test plan.</summary>
        /// <param name="testPlan">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> to get the name from.</param>
        private string GetTestName(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan, int index)
        {
            // Every generated name derives from this one: plan P1 with index 2 gives XNS-P1-2. The
            // polarity type, DUT and connectors append -Polarity, -DUT and -A<n> or -B<n>. Index 0
            // occurs only when a test was found under the plain plan name, where only the length
            // check uses it.
            return "XNS-" + testPlan.Name + "-" + index.ToString();
        }

        /// <summary>Get the polarity config name.</summary>
        /// <param name="testPlan">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> to get the name from.</param>
        private string GetPolarityName(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan, int index)
        {
            // For example XNS-P1-2-Polarity; both CreatePolarityForTestPlan and
            // CreateDUTForTestPlan use this name.
            return GetTestName(testPlan, index) + "-Polarity";
        }

        /// <summary>Get the dut name.</summary>
        /// <param name="testPlan">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> to get the name from.</param>
        private string GetDUTName(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan, int index)
        {
            // For example XNS-P1-2-DUT; it is sent both with the DUT model and with the test row.
            return GetTestName(testPlan, index) + "-DUT";
        }

        /// <summary>Create an empty list of fiber results for the test plan.</summary>
        /// <param name="testPlan">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> to create fiber results for.</param>
        private System.Collections.Generic.List<FiberResult> CreateFiberResultsForTestPlan(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan)
        {
            // Builds one empty entry for each fiber number and enabled wavelength, fiber by fiber.
            // Example: 2 cables × 2 fibers with 1310 and 1550 enabled give 8 entries, (1,1310),
            // (1,1550), (2,1310) … (4,1550). Fiber numbers start at 1 here, while connector names
            // use the zero-based position in Equipment.Fibers.
            var fiberResults = new System.Collections.Generic.List<FiberResult>();

            int numberOfFibers = testPlan.WizardData.CablesPerAssembly * testPlan.WizardData.FibersPerCable;

            var wavelengths = GetWavelengthsForTestPlan(testPlan);

            for (int i = 1; i <= numberOfFibers; i++)
            {
                foreach (int wavelength in wavelengths)
                {
                    fiberResults.Add(new FiberResult(i, wavelength));
                }
            }

            return fiberResults;
        }

        /// <summary>Get all wavelengths from the test plan.</summary>
        /// <param name="testPlan">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> to get the wavelengths from.</param>
        private System.Collections.Generic.List<int> GetWavelengthsForTestPlan(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan)
        {
            // Wavelengths are whole nanometres, under the same flags and in the same order as
            // CreateTestWavelengthsForTestPlan writes them in metres.
            var wavelengths = new System.Collections.Generic.List<int>();

            if (testPlan.WizardData.TestWavelength850)
                wavelengths.Add(850);

            if (testPlan.WizardData.TestWavelength1300)
                wavelengths.Add(1300);

            if (testPlan.WizardData.TestWavelength1310)
                wavelengths.Add(1310);

            if (testPlan.WizardData.TestWavelength1490)
                wavelengths.Add(1490);

            if (testPlan.WizardData.TestWavelength1550)
                wavelengths.Add(1550);

            if (testPlan.WizardData.TestWavelength1625)
                wavelengths.Add(1625);

            return wavelengths;
        }

        /// <summary>Add test results to the generated list of fiber results.</summary>
        /// <param name="fiberResults">The list of existing fiber results.</param>
        /// <param name="internalResults">The <see cref="Cybevel.TestPlanAutomation.TestPlans.Results.InternalRunnerServerRLMResults"/> to draw results from.</param>
        private void AddTestResultsToFiberResults(System.Collections.Generic.List<FiberResult> fiberResults, Cybevel.TestPlanAutomation.TestPlans.Results.InternalRunnerServerRLMResults internalResults)
        {
            // Each reading is matched to an entry by the fiber number parsed from its fiber name
            // and by wavelength. First throws InvalidOperationException when no entry matches,
            // such as a wavelength with no entry in the list. Readings of a measurement type not
            // listed in the switch are ignored.
            foreach (var result in internalResults.Results)
            {
                var parsedFiberName = Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.Parsing.FiberNameParser.Parse(result.Fiber);
                // result.Wavelength is compared with entries held in whole nanometres, the units
                // GetWavelengthsForTestPlan and GetExistingFiberResults produce.
                var fiberResult = fiberResults.First(existingFiberResult => existingFiberResult.FiberNumber == parsedFiberName.FiberNumber && existingFiberResult.Wavelength == result.Wavelength);

                switch (result.MeasurementType)
                {
                    case Cybevel.TestPlanAutomation.TestPlans.Results.EMeasurementType.IL:
                        AddILResult(fiberResult, result, parsedFiberName.EndType);
                        break;
                    case Cybevel.TestPlanAutomation.TestPlans.Results.EMeasurementType.RLa:
                        AddRLaResult(fiberResult, result, parsedFiberName.EndType);
                        break;
                    case Cybevel.TestPlanAutomation.TestPlans.Results.EMeasurementType.RLb:
                        AddRLbResult(fiberResult, result, parsedFiberName.EndType);
                        break;
                    case Cybevel.TestPlanAutomation.TestPlans.Results.EMeasurementType.RLtotal: 
                        AddRLtotalResult(fiberResult, result);
                        break;
                    case Cybevel.TestPlanAutomation.TestPlans.Results.EMeasurementType.Length:
                        AddLengthResult(fiberResult, result);
                        break;
                }
            }
        }

        /// <summary>Add an individual IL result to an existing <see cref="FiberResult"/>.</summary>
        /// <param name="result">The existing <see cref="FiberResult"/>.</param>
        /// <param name="testResult">The new test reading to add.</param>
        /// <param name="resultEndType">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.EEndType"/> obtained from the measurement name.</param>
        private void AddILResult(FiberResult result, Cybevel.TestPlanAutomation.TestPlans.Results.TestReadingResult testResult, Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.EEndType resultEndType)
        {
            // End A fills ILa, end B fills ILb and Dual fills the total IL. A NaN reading is
            // stored as null but its pass/fail status is still recorded, and any other end type
            // leaves the entry unchanged.
            switch (resultEndType)
            {
                case Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.EEndType.A:
                    result.ILa = double.IsNaN(testResult.Reading.Value) ? null : testResult.Reading.Value;
                    result.ILaStatus = testResult.Passed ? EStatus.Passed : EStatus.Failed;
                    break;
                case Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.EEndType.B:
                    result.ILb = double.IsNaN(testResult.Reading.Value) ? null : testResult.Reading.Value;
                    result.ILbStatus = testResult.Passed ? EStatus.Passed : EStatus.Failed;
                    break;
                case Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.EEndType.Dual:
                    result.IL = double.IsNaN(testResult.Reading.Value) ? null : testResult.Reading.Value;
                    result.ILStatus = testResult.Passed ? EStatus.Passed : EStatus.Failed;
                    break;
            }
        }
      
        /// <summary>Add an individual RLa result to an existing <see cref="FiberResult"/>.</summary>
        /// <param name="result">The existing <see cref="FiberResult"/>.</param>
        /// <param name="testResult">The new test reading to add.</param>
        /// <param name="resultEndType">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.EEndType"/> obtained from the measurement name.</param>
        private void AddRLaResult(FiberResult result, Cybevel.TestPlanAutomation.TestPlans.Results.TestReadingResult testResult, Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.EEndType resultEndType)
        {
            switch (resultEndType)
            {
                case Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.EEndType.A:
                case Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.EEndType.Dual:
                    // RLa readings are negated into reflectance, so a reading of 40 is stored as
                    // -40, and NaN is stored as null. End A and Dual fill ReflectanceA; end B
                    // fills ReflectanceB.
                    result.ReflectanceA = double.IsNaN(testResult.Reading.Value) ? null : -testResult.Reading.Value;
                    result.ReflectanceAStatus = testResult.Passed ? EStatus.Passed : EStatus.Failed;
                    break;
                case Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.EEndType.B:
                    result.ReflectanceB = double.IsNaN(testResult.Reading.Value) ? null : -testResult.Reading.Value;
                    result.ReflectanceBStatus = testResult.Passed ? EStatus.Passed : EStatus.Failed;
                    break;
            }
        }

        /// <summary>Add an individual RLb result to an existing <see cref="FiberResult"/>.</summary>
        /// <param name="result">The existing <see cref="FiberResult"/>.</param>
        /// <param name="testResult">The new test reading to add.</param>
        /// <param name="resultEndType">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.EEndType"/> obtained from the measurement name.</param>
        private void AddRLbResult(FiberResult result, Cybevel.TestPlanAutomation.TestPlans.Results.TestReadingResult testResult, Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.EEndType resultEndType)
        {
            switch (resultEndType)
            {
                case Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.EEndType.A:
                case Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.EEndType.Dual:
                    // The mapping is the reverse of AddRLaResult: end A and Dual fill
                    // ReflectanceB, and end B fills ReflectanceA. Values are negated the same way,
                    // so 40 becomes -40.
                    result.ReflectanceB = double.IsNaN(testResult.Reading.Value) ? null : -testResult.Reading.Value;
                    result.ReflectanceBStatus = testResult.Passed ? EStatus.Passed : EStatus.Failed;
                    break;
                case Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.EEndType.B:
                    result.ReflectanceA = double.IsNaN(testResult.Reading.Value) ? null : -testResult.Reading.Value;
                    result.ReflectanceAStatus = testResult.Passed ? EStatus.Passed : EStatus.Failed;
                    break;
            }
        }

        /// <summary>Add an individual RLtotal result to an existing <see cref="FiberResult"/>.</summary>
        /// <param name="result">The existing <see cref="FiberResult"/>.</param>
        /// <param name="testResult">The new test reading to add.</param>
        private void AddRLtotalResult(FiberResult result, Cybevel.TestPlanAutomation.TestPlans.Results.TestReadingResult testResult)
        {
            // The total RL reading goes to Reflectance with the same negation and NaN handling;
            // the end type is not consulted.
            result.Reflectance = double.IsNaN(testResult.Reading.Value) ? null : -testResult.Reading.Value;
            result.ReflectanceStatus = testResult.Passed ? EStatus.Passed : EStatus.Failed;
        }

        /// <summary>Add an individual length result to an existing <see cref="FiberResult"/>.</summary>
        /// <param name="result">The existing <see cref="FiberResult"/>.</param>
        /// <param name="testResult">The new test reading to add.</param>
        private void AddLengthResult(FiberResult result, Cybevel.TestPlanAutomation.TestPlans.Results.TestReadingResult testResult)
        {
            // The length reading is stored as it is, with no NaN check and no status.
            result.DUTLength = testResult.Reading.Value;
        }

        /// <summary>Reset the results of the tests run by the test block, marking them skipped until new results are added.</summary>
        /// <param name="testPlan">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> to check for enabled tests.</param>
        private void SetupFiberResultsForTest(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan, Cybevel.TestPlanAutomation.TestPlans.TestBlock testBlock, System.Collections.Generic.List<FiberResult> fiberResults)
        {
            // get all tests run by the test block
            bool ilaSkip = false;
            bool ilbSkip = false;
            bool iltotalSkip = false;
            bool rlaSkip = false;
            bool rlbSkip = false;
            bool rltotalSkip = false;

            // Despite the Skip names, a true flag marks an enabled test that this block performs,
            // whose old values are cleared below. With a single test block, every enabled test is
            // reset. Otherwise a block whose name contains End A resets only A-side IL and RL, any
            // other block resets only B-side ones, and total IL and RL are left untouched.
            if (testPlan.WizardData.Equipment.IsSingleTestBlock)
            {
                ilaSkip = testPlan.WizardData.Assembly.InsertionLossSideA;
                ilbSkip = testPlan.WizardData.Assembly.InsertionLossSideB;
                iltotalSkip = testPlan.WizardData.Assembly.InsertionLossTotal;
                rlaSkip = testPlan.WizardData.Assembly.ReturnLossSideA;
                rlbSkip = testPlan.WizardData.Assembly.ReturnLossSideB;
                rltotalSkip = testPlan.WizardData.Assembly.ReturnLossTotal;
            }
            else
            {
                if (testBlock.Name.Contains("End A"))
                {
                    ilaSkip = testPlan.WizardData.Assembly.InsertionLossSideA;
                    ilbSkip = false;
                    iltotalSkip = false;
                    rlaSkip = testPlan.WizardData.Assembly.ReturnLossSideA;
                    rlbSkip = false;
                    rltotalSkip = false;
                }
                else
                {
                    ilaSkip = false;
                    ilbSkip = testPlan.WizardData.Assembly.InsertionLossSideB;
                    iltotalSkip = false;
                    rlaSkip = false;
                    rlbSkip = testPlan.WizardData.Assembly.ReturnLossSideB;
                    rltotalSkip = false;
                }
            }

            // Cleared entries get a null value and Skipped status, and
            // AddTestResultsToFiberResults then overwrites those that receive a reading. Columns
            // that are not reset keep the values loaded from an earlier measurement, which is how
            // the results of two end blocks come together under one serial number.
            foreach (var result in fiberResults)
            {
                if (ilaSkip)
                {
                    result.ILa = null;
                    result.ILaStatus = EStatus.Skipped;
                }

                if (ilbSkip)
                {
                    result.ILb = null;
                    result.ILbStatus = EStatus.Skipped;
                }

                if (iltotalSkip)
                {
                    result.IL = null;
                    result.ILStatus = EStatus.Skipped;
                }

                if (rlaSkip)
                {
                    result.ReflectanceA = null;
                    result.ReflectanceAStatus = EStatus.Skipped;
                }

                if (rlbSkip)
                {
                    result.ReflectanceB = null;
                    result.ReflectanceBStatus = EStatus.Skipped;
                }

                if (rltotalSkip)
                {
                    result.Reflectance = null;
                    result.ReflectanceStatus = EStatus.Skipped;
                }
            }
        }

        /// <summary>Determine the overall status for the test.</summary>
        /// <param name="testPlan">The <see cref="Cybevel.TestPlanAutomation.TestPlans.TestPlan"/> to get the fiber results for.</param>
        /// <param name="fiberResults">The existing fiber results to evaulate.</param>
        private EStatus EvaluateOverallTestStatusForTest(Cybevel.TestPlanAutomation.TestPlans.TestPlan testPlan, System.Collections.Generic.List<FiberResult> fiberResults)
        {
            // Starts at Passed and folds in the status of every enabled test for every fiber entry
            // through AdjustOverallStatus, so an empty list gives Passed. The .Value calls need
            // each enabled test's status to be set; a null status makes .Value throw
            // InvalidOperationException.
            EStatus OverallStatus = EStatus.Passed;

            foreach (FiberResult result in fiberResults)
            {
                if (testPlan.WizardData.Assembly.InsertionLossSideA)
                    OverallStatus = AdjustOverallStatus(OverallStatus, result.ILaStatus!.Value);

                if (testPlan.WizardData.Assembly.InsertionLossSideB)
                    OverallStatus = AdjustOverallStatus(OverallStatus, result.ILbStatus!.Value);

                if (testPlan.WizardData.Assembly.InsertionLossTotal)
                    OverallStatus = AdjustOverallStatus(OverallStatus, result.ILStatus!.Value);

                if (testPlan.WizardData.Assembly.ReturnLossSideA)
                    OverallStatus = AdjustOverallStatus(OverallStatus, result.ReflectanceAStatus!.Value);

                if (testPlan.WizardData.Assembly.ReturnLossSideB)
                    OverallStatus = AdjustOverallStatus(OverallStatus, result.ReflectanceBStatus!.Value);

                if (testPlan.WizardData.Assembly.ReturnLossTotal)
                    OverallStatus = AdjustOverallStatus(OverallStatus, result.ReflectanceStatus!.Value);
            }

            return OverallStatus;
        }

        /// <summary>Determine the overall status by merging the existing status with a new status.</summary>
        /// <param name="overallStatus">The existing overall <see cref="EStatus"/>.</param>
        /// <param name="newStatus">The new <see cref="EStatus"/> to evaulate.</param>
        private EStatus AdjustOverallStatus(EStatus overallStatus, EStatus newStatus)
        {
            // Failed overrides everything, a Passed overall takes the new status, and any other
            // overall status is kept. Trace: Passed then Skipped gives Skipped, then Passed keeps
            // Skipped, then Failed gives Failed. After that nothing changes it, because a Failed
            // overall is not Passed and is returned unchanged.
            if (newStatus == EStatus.Failed)
                return newStatus;

            if (overallStatus == EStatus.Passed)
                return newStatus;

            return overallStatus;
        }
    }
}
