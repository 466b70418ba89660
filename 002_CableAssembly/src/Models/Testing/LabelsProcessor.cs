/*
 * Reacts to each finished-status message by fetching the DUT's result labels from the server and
 * checking their URLs for barcode errors. On a local station it then prints and exports the
 * labels. All progress is reported through messenger messages: a processing-started message first,
 * a generated or failed message for the fetch, started and failed messages for printing and
 * exporting, and a processing-finished message at the end. The barcode check builds a list of
 * localized details, which are sent along with the failure message. A print or export failure is
 * logged and reported but does not stop the remaining outputs.
 */
using CableAssembly.Exceptions;
using CableAssembly.Messages.Labels;
using CableAssembly.Messages.Status;
using CableAssembly.Models.Peripherals;
using CableAssembly.Models.Servers;
using CableAssembly.Models.Stations;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Cybevel.Core.Localization;
using Cybevel.TestPlanAutomation.Labels;
using Cybevel.TestPlanAutomation.Servers;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.Wizard;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CableAssembly.Models.Testing {
    internal class LabelsProcessor {

        private readonly ICatalogProvider catalogProvider;
        
        private readonly IMessenger messenger;

        private readonly Server server;
        
        private readonly TestStation station;

        /// <summary>
        /// Supplies the DUT serial number and the test plan, whose wizard data sets the export
        /// mode.
        /// </summary>
        private readonly ITest test;

        private readonly ILogger<LabelsProcessor> logger;

        public LabelsProcessor(
            Server server,
            TestStation station,
            ITest test,
            IMessenger messenger,
            ICatalogProvider catalogProvider,
            ILogger<LabelsProcessor> logger) {

            this.server = server;
            this.test = test;
            this.station = station;
            this.catalogProvider = catalogProvider;
            this.messenger = messenger;
            this.logger = logger;

            // Registered once per instance; the handler reaches this instance through the
            // recipient argument rather than through a captured this.
            messenger.Register<FinishedStatusMessage>(this, (recipient, message) => 
                ((LabelsProcessor)recipient).HandleFinishedStatusMessage(message));
        }

        /// <summary>
        /// Runs in two phases. The fetch-and-validate phase inside the first try sets resultsLabels
        /// and dutTestState. The output phase after it reads both to decide whether anything is
        /// printed or exported. Because the method is async void, callers cannot await it, so
        /// completion is signalled only by the processing-finished message.
        /// </summary>
        private async void HandleFinishedStatusMessage(FinishedStatusMessage message) {

            ResultsLabels? resultsLabels = null;

            EDUTTestState? dutTestState = null;

            // Starts empty, so a failure thrown by the server call before the barcode check runs
            // reports no details.
            var details = new List<string>();

            // Read once, so every server call, log entry and export in this run uses the same
            // serial number.
            var serialNumber = test.DUTSerialNumber;

            messenger.Send(new LabelsProcessingStartedMessage());

            try {

                logger.LogInformation("Generating labels for DUT {serialNumber}...", serialNumber);

                resultsLabels = await server.GetResultsLabelsAsync(serialNumber, test.TestPlan);

                // A barcode failure throws before dutTestState is fetched, so dutTestState stays
                // null. The output phase below is then skipped even though resultsLabels is set.
                details = GetBarCodeFailureDetails(resultsLabels);
                if (details.Count > 0) {
                    throw new LabelGenerationFailedException(catalogProvider.CurrentCatalog.GetString("Failed to generate one or more label barcodes."));
                }

                dutTestState = await server.GetDUTTestStateAsync(serialNumber);

                messenger.Send(new LabelsGeneratedMessage(resultsLabels));

            } catch (Exception ex) {
                // details holds whatever the barcode check found; after a server error it is still
                // the empty list.
                messenger.Send(new LabelsProcessingFailedMessage(ex, details));
            }

            // Only a local station prints or exports; for any other station only the started,
            // generated or failed, and finished messages are sent.
            if (station.Station is LocalStation localStation) {

                // All three conditions must hold: the labels were fetched, the DUT test is complete, and
                // the finish was reported by the test itself, not by loading existing results.
                var createLabels = 
                    resultsLabels != null
                    && dutTestState == EDUTTestState.Complete
                    && message.Status.StatusSource == EFinishedStatusSource.Test;

                if (createLabels) {

                    // When the export mode is All, a failed test still reaches the exporters.
                    // Printing below also requires a pass.
                    if(message.Status.Passed || test.TestPlan.WizardData.ExportResultsMode == EExportResultsMode.All) {

                        // Passing is required again here, so a failed test that reaches this point
                        // under export mode All is exported but never printed. Example: Passed
                        // false, mode All and a printer present give printLabel false, while the
                        // exports below still run.
                        var printLabel =
                            localStation.Printer != null
                            && resultsLabels!.PrintLabelData != null
                            && message.Status.Passed;

                        if (printLabel) {

                            messenger.Send(new LabelPrintingStartedMessage());

                            try {

                                // A print failure is caught here so the exporters below still run.
                                await localStation.Printer!.PrintAsync(resultsLabels!.PrintLabelData);

                            } catch(Exception ex) {

                                logger.LogError(ex, "Failed to print label for DUT {serialNumber}.", serialNumber);

                                messenger.Send(new LabelPrintingFailedMessage(ex));
                            }
                        }

                        // Computed once so a single exporting-started message covers both
                        // exporters. It is sent even if a later emptiness or URL check rejects the
                        // data.
                        var exportingLabel =
                            (localStation.Exporter != null && resultsLabels?.ExportLabelData != null)
                            || (localStation.SecondExporter != null && resultsLabels?.SecondExportLabelData != null);

                        if (exportingLabel) {
                            messenger.Send(new LabelExportingStartedMessage());
                        }

                        if (localStation.Exporter != null && (resultsLabels?.ExportLabelData != null)) {

                            // Empty data is reported as a failure without calling the exporter.
                            var exportDataIsEmpty = resultsLabels.ExportLabelData.Count() == 0;

                            if (exportDataIsEmpty) {

                                logger.LogError("Export label data is empty.");

                                messenger.Send(new LabelExportingFailedMessage(catalogProvider.CurrentCatalog.GetString("Export label data is empty.")));

                            } else if (resultsLabels.ExportLabelURL == string.Empty) {

                                logger.LogError("Export label information is missing.");

                                messenger.Send(new LabelExportingFailedMessage(catalogProvider.CurrentCatalog.GetString("Export label information is missing.")));

                            } else {

                                try {

                                    // The format follows the export label URL: one ending in pdf
                                    // selects PDF, anything else Excel. An exception from the
                                    // exporter is reported by its message text and does not stop
                                    // the second export.
                                    await localStation.Exporter!.ExportAsync(resultsLabels!.ExportLabelData!, serialNumber!, DetermineExportFormat(resultsLabels.ExportLabelURL));

                                } catch(Exception ex) {

                                    logger.LogError(ex, "Failed to export label for DUT {serialNumber}.", serialNumber);

                                    messenger.Send(new LabelExportingFailedMessage(ex.Message));
                                }
                            }
                        }

                        // Handled independently of the first exporter with the same checks, so
                        // either, both or neither export may run.
                        if (localStation.SecondExporter != null && (resultsLabels?.SecondExportLabelData != null)) {

                            var exportDataIsEmpty = resultsLabels!.SecondExportLabelData!.Count() == 0;

                            if (exportDataIsEmpty) {

                                logger.LogError("Second export label data is empty.");

                                messenger.Send(new LabelExportingFailedMessage(catalogProvider.CurrentCatalog.GetString("Export label data is empty.")));

                            } else if (resultsLabels.SecondExportLabelURL == string.Empty) {

                                logger.LogError("Secodn export label information is missing.");

                                messenger.Send(new LabelExportingFailedMessage(catalogProvider.CurrentCatalog.GetString("Export label information is missing.")));

                            } else {

                                try {

                                    await localStation.SecondExporter.ExportAsync(resultsLabels.SecondExportLabelData, serialNumber!, DetermineExportFormat(resultsLabels.SecondExportLabelURL));

                                } catch(Exception ex) {

                                    logger.LogError(ex, "Failed to export second label for DUT {serialNumber}.", serialNumber);

                                    messenger.Send(new LabelExportingFailedMessage(ex.Message));
                                }
                            }
                        }
                    }
                }
            }

            // Sent after both phases, whether the fetch succeeded or failed and whether or not the
            // output phase ran.
            messenger.Send(new LabelsProcessingFinishedMessage());
        }

        /// <summary>
        /// The match is case-sensitive on the end of the string: "label.pdf" gives PDF, while
        /// "label.PDF", "label.xlsx", null or an empty string all give Excel.
        /// </summary>
        private EExportFormat DetermineExportFormat(string url) {

            if (!string.IsNullOrEmpty(url) && url.EndsWith("pdf")) {
                return EExportFormat.PDF;
            }

            return EExportFormat.Excel;
        }

        /// <summary>
        /// Checks each label URL the server returned, skipping null ones, and collects at most one
        /// localized detail per label, so the list has zero to three entries. A non-empty result
        /// makes the caller throw LabelGenerationFailedException.
        /// </summary>
        private List<string> GetBarCodeFailureDetails(ResultsLabels resultsLabels) {

            var details = new List<string>();

            if (resultsLabels.PrintLabelURL != null) {
                logger.LogInformation("Checking print label for barcode failure...");
                CheckLabelForBarCodeFailure(catalogProvider.CurrentCatalog.GetString("Print Label"), resultsLabels.PrintLabelURL, details);
            }

            if (resultsLabels.ExportLabelURL != null) {
                logger.LogInformation("Checking export label for barcode failure...");
                CheckLabelForBarCodeFailure(catalogProvider.CurrentCatalog.GetString("Export Label"), resultsLabels.ExportLabelURL, details);
            }

            if (resultsLabels.SecondExportLabelURL != null) {
                logger.LogInformation("Checking second export label for barcode failure...");
                CheckLabelForBarCodeFailure(catalogProvider.CurrentCatalog.GetString("Second Export Label"), resultsLabels.SecondExportLabelURL, details);
            }

            return details;
        }

        private void CheckLabelForBarCodeFailure(string labelType, string labelURL, IList<string> details) {

            var barCodeType = string.Empty;

            // The barcode type is set only when the URL carries the invalid-barcode marker. EAN is
            // tested before UPC, so a URL naming both is reported as EAN. Without the marker the
            // type stays empty in the logged and added messages.
            if (labelURL.Contains("errorMsgInvalidBarCode")) {
                if (labelURL.Contains("EAN")) {
                    barCodeType = "EAN";
                } else if (labelURL.Contains("UPC")) {
                    barCodeType = "UPC";
                }
            }

            // The error markers are tested in a fixed order, and the first match adds one detail
            // and returns. A URL matching several markers therefore yields only the first, and a
            // URL matching none adds nothing.
            if (labelURL.Contains("canonlycontainnumbers")) {
                logger.LogError("{barCodeType} barcode can only contain numbers.", barCodeType);
                details.Add(catalogProvider.CurrentCatalog.GetString("{0}: {1} barcode can only contain numbers.", labelType, barCodeType));
                return;
            }

            if (labelURL.Contains("musthave7digits")) {
                logger.LogError("{barCodeType}-8 barcode must be a 7 digit number.", barCodeType);
                details.Add(catalogProvider.CurrentCatalog.GetString("{0}: {1}-8 barcode must be a 7 digit number.", labelType, barCodeType));
                return;
            }

            if (labelURL.Contains("musthave11digits")) {
                logger.LogError("{barCodeType} barcode must be an 11 digit number.", barCodeType);
                details.Add(catalogProvider.CurrentCatalog.GetString("{0}: {1} barcode must be an 11 digit number.", labelType, barCodeType));
                return;
            }

            if (labelURL.Contains("musthave12digits")) {
                logger.LogError("{barCodeType}-13 barcode must be a 12 digit number.", barCodeType);
                details.Add(catalogProvider.CurrentCatalog.GetString("{0}: {1}-13 barcode must be a 12 digit number.", labelType, barCodeType));
                return;
            }

            if (labelURL.Contains("barcodevaluetoolong")) {
                logger.LogError("{barCodeType} barcode has too many digits.", barCodeType);
                details.Add(catalogProvider.CurrentCatalog.GetString("{0}: {1} barcode has too many digits.", labelType, barCodeType));
            }
        }
    }
}
