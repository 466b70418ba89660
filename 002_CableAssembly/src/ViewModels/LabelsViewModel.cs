/*
 * Tracks one label-processing run, driven entirely by messenger messages registered in the
 * constructor. A started message clears every flag and shows a retrieving message. A generated
 * message fills in the label URLs and the availability flags. Failure messages set private flags,
 * log their details and may show a dialog. The finished message turns those flags into
 * ProcessingFailed or ProcessingSucceeded and picks one final status text. Each status text is
 * stored both untranslated and translated, so Update can translate it again when the catalog
 * changes.
 */
using CableAssembly.Messages;
using CableAssembly.Messages.Labels;
using Cybevel.Core;
using Cybevel.Core.Localization;
using Cybevel.Core.Logging;
using Cybevel.Core.Messages;
using Cybevel.Core.Presentation;
using Cybevel.Core.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CableAssembly.ViewModels
{
    /// <summary>
    /// Implements the catalog observer interface so that the catalog provider it subscribes to can
    /// call Update.
    /// </summary>
    internal class LabelsViewModel : ViewModelBase, Cybevel.Core.IObserver<NGettext.ICatalog>
    {
        private bool isProcessing;
        private bool hasPrintLabel;
        private bool hasExportLabel;
        private bool hasExportLabelToDisplay;
        private bool hasSecondExportLabel;
        private bool hasSecondExportLabelToDisplay;
        private string printLabelURL;
        private string exportLabelURL;
        private string secondExportLabelURL;
        private string processingMessage;
        /// <summary>
        /// Holds the untranslated key of the text in ProcessingMessage, so Update can look it up in
        /// a new catalog; it stays null until a handler first sets a status text.
        /// </summary>
        private string unlocalizedProcessingMessage;
        /// <summary>
        /// These three flags are private and set only by the failure handlers. The started handler
        /// clears them, and the finished handler reads them once to derive the public outcome.
        /// </summary>
        private bool labelPrintingFailed;
        private bool labelExportingFailed;
        private bool labelsProcessingFailed;
        private bool processingFailed;
        private bool processingSucceeded;

        private readonly IDialogService dialogService;
        private readonly ILoggingService loggingService;
        private readonly ICatalogProvider catalogProvider;

        public LabelsViewModel(ICatalogProvider catalogProvider, IDialogService dialogService, ILoggingService loggingService)
        {
            this.catalogProvider = catalogProvider;
            this.catalogProvider.WeakSubscribe(this);
            this.dialogService = dialogService;
            this.loggingService = loggingService;

            Messenger.Register<LabelsViewModel, LabelsGeneratedMessage>(this, static (r, m) => r.HandleLabelsGeneratedMessage(m));
            Messenger.Register<LabelsViewModel, LabelsProcessingStartedMessage>(this, static (r, m) => r.HandleLabelsProcessingStartedMessage(m));
            Messenger.Register<LabelsViewModel, LabelsProcessingFinishedMessage>(this, static (r, m) => r.HandleLabelsProcessingFinishedMessage(m));
            Messenger.Register<LabelsViewModel, LabelPrintingStartedMessage>(this, static (r, m) => r.HandleLabelPrintingStartedMessage(m));
            Messenger.Register<LabelsViewModel, LabelExportingStartedMessage>(this, static (r, m) => r.HandleLabelExportingStartedMessage(m));
            Messenger.Register<LabelsViewModel, LabelExportingFailedMessage>(this, static (r, m) => r.HandleLabelExportingFailedMessage(m));
            Messenger.Register<LabelsViewModel, LabelPrintingFailedMessage>(this, static (r, m) => r.HandleLabelPrintingFailedMessage(m));
            Messenger.Register<LabelsViewModel, LabelsProcessingFailedMessage>(this, static (r, m) => r.HandleLabelsProcessingFailedMessage(m));

            // The URL properties start as about:blank, a valid empty page. The generated handler
            // overwrites each one only when the message carries a URL, so a missing URL leaves the
            // previous value in place.
            PrintLabelURL = "about:blank";
            ExportLabelURL = "about:blank";
            SecondExportLabelURL = "about:blank";
        }

        public override string Name => "Labels";

        public bool IsProcessing
        {
            get { return isProcessing; }
            private set { SetProperty(ref isProcessing, value); }
        }

        public string ProcessingMessage
        {
            get { return processingMessage; }
            private set { SetProperty(ref processingMessage, value); }
        }

        public bool HasPrintLabel
        {
            get { return hasPrintLabel; }
            private set { SetProperty(ref hasPrintLabel, value); }
        }

        public bool HasExportLabel
        {
            get { return hasExportLabel; }
            private set { SetProperty(ref hasExportLabel, value); }
        }

        public bool HasExportLabelToDisplay
        {
            get { return hasExportLabelToDisplay; }
            private set { SetProperty(ref hasExportLabelToDisplay, value); }
        }

        public bool HasSecondExportLabel
        {
            get { return hasSecondExportLabel; }
            private set { SetProperty(ref hasSecondExportLabel, value); }
        }

        public bool HasSecondExportLabelToDisplay
        {
            get { return hasSecondExportLabelToDisplay; }
            private set { SetProperty(ref hasSecondExportLabelToDisplay, value); }
        }

        public string PrintLabelURL
        {
            get { return printLabelURL; }
            private set { SetProperty(ref printLabelURL, value); }
        }

        public string ExportLabelURL
        {
            get { return exportLabelURL; }
            private set { SetProperty(ref exportLabelURL, value); }
        }

        public string SecondExportLabelURL
        {
            get { return secondExportLabelURL; }
            private set { SetProperty(ref secondExportLabelURL, value); }
        }

        public bool ProcessingFailed
        {
            get { return processingFailed; }
            private set { SetProperty(ref processingFailed, value); }
        }

        public bool ProcessingSucceeded
        {
            get { return processingSucceeded; }
            private set { SetProperty(ref processingSucceeded, value); }
        }

        private void HandleLabelsProcessingStartedMessage(LabelsProcessingStartedMessage message)
        {
            // Clears every availability and outcome flag for the new run. The URL properties are
            // left as they were, so visibility must be decided by the Has flags and not by the
            // URLs.
            HasPrintLabel = false;
            HasExportLabel = false;
            HasExportLabelToDisplay = false;
            HasSecondExportLabel = false;
            HasSecondExportLabelToDisplay = false;
            IsProcessing = true;
            labelExportingFailed = false;
            labelPrintingFailed = false;
            labelsProcessingFailed = false;
            ProcessingSucceeded = false;
            ProcessingFailed = false;
            // The key and its translation are set together here and at every other status change,
            // so Update can always redo the translation.
            unlocalizedProcessingMessage = "Retrieving labels...";
            ProcessingMessage = catalogProvider.CurrentCatalog.GetString("Retrieving labels...");
        }

        private void HandleLabelsProcessingFinishedMessage(LabelsProcessingFinishedMessage message)
        {
            IsProcessing = false;
            // A failure in any of the three stages marks the whole run as failed, and
            // ProcessingSucceeded is then the opposite of ProcessingFailed.
            ProcessingFailed = labelPrintingFailed || labelExportingFailed || labelsProcessingFailed;
            ProcessingSucceeded = !ProcessingFailed;

            // The branches are ordered by priority and only one message is shown. A retrieval
            // failure hides any print or export failure. Combined print and export failures are
            // reported before either failure alone, so a run where print and export both failed
            // but retrieval was fine gets the combined message.
            if (labelsProcessingFailed)
            {
                unlocalizedProcessingMessage = "Error retrieving labels!";
                ProcessingMessage = catalogProvider.CurrentCatalog.GetString("Error retrieving labels!");
            }
            else if (labelExportingFailed && labelPrintingFailed)
            {
                unlocalizedProcessingMessage = "Error printing and exporting labels!";
                ProcessingMessage = catalogProvider.CurrentCatalog.GetString("Error printing and exporting labels!");
            }
            else if (labelPrintingFailed)
            {
                unlocalizedProcessingMessage = "Error printing label!";
                ProcessingMessage = catalogProvider.CurrentCatalog.GetString("Error printing label!");
            }
            else if (labelExportingFailed)
            {
                unlocalizedProcessingMessage = "Error exporting label!";
                ProcessingMessage = catalogProvider.CurrentCatalog.GetString("Error exporting label!");
            }
            else if (HasPrintLabel || HasExportLabel || HasSecondExportLabel)
            {
                unlocalizedProcessingMessage = "Done processing labels!";
                ProcessingMessage = catalogProvider.CurrentCatalog.GetString("Done processing labels!");
            }
            else
            {
                unlocalizedProcessingMessage = "No labels to process.";
                ProcessingMessage = catalogProvider.CurrentCatalog.GetString("No labels to process.");
            }
        }

        private void HandleLabelsGeneratedMessage(LabelsGeneratedMessage message)
        {
            // A print label counts as present only when its URL is non-null, and the URL property
            // is replaced only in that case.
            HasPrintLabel = message.Labels.PrintLabelURL != null;

            if (HasPrintLabel)
            {
                PrintLabelURL = message.Labels.PrintLabelURL;
            }

            // Each export label keeps two separate flags: one for a URL that can be displayed and
            // one for data that exists. A label can therefore have data without a preview, or a
            // preview without data. The second export label below follows the same split.
            HasExportLabelToDisplay = message.Labels.ExportLabelURL != null;
            HasExportLabel = message.Labels.ExportLabelData != null;

            if (HasExportLabelToDisplay)
            {
                ExportLabelURL = message.Labels.ExportLabelURL;
            }

            HasSecondExportLabelToDisplay = message.Labels.SecondExportLabelURL != null;
            HasSecondExportLabel = message.Labels.SecondExportLabelData != null;

            if (HasSecondExportLabelToDisplay)
            {
                SecondExportLabelURL = message.Labels.SecondExportLabelURL;
            }
        }

        private void HandleLabelPrintingStartedMessage(LabelPrintingStartedMessage message)
        {
            unlocalizedProcessingMessage = "Printing label...";
            ProcessingMessage = catalogProvider.CurrentCatalog.GetString("Printing label...");
        }

        private void HandleLabelExportingStartedMessage(LabelExportingStartedMessage message)
        {
            unlocalizedProcessingMessage = "Exporting label...";
            ProcessingMessage = catalogProvider.CurrentCatalog.GetString("Exporting label...");
        }

        /// <summary>
        /// Printing failures log the full exception text, including its stack trace, while export
        /// failures log only the message string they carry.
        /// </summary>
        private void HandleLabelPrintingFailedMessage(LabelPrintingFailedMessage message)
        {
            labelPrintingFailed = true;
            loggingService.Log(ELogLevel.Error, message.Exception.ToString());
        }

        private void HandleLabelExportingFailedMessage(LabelExportingFailedMessage message)
        {
            labelExportingFailed = true;
            loggingService.Log(ELogLevel.Error, message.Message);
        }

        /// <summary>
        /// Declared async void so it can await the error dialog. The flag is set before the first
        /// await, so a finished message handled afterwards already sees the failure.
        /// </summary>
        private async void HandleLabelsProcessingFailedMessage(LabelsProcessingFailedMessage message)
        {
            labelsProcessingFailed = true;

            // With no details the run is still marked failed, but nothing is logged and no dialog
            // appears.
            if (message.Details.Count > 0)
            {
                foreach (var d in message.Details)
                {
                    loggingService.Log(ELogLevel.Error, d);
                }

                // Builds a heading, a blank line and one detail per line. For details A and B the
                // text is the translated heading, two newlines, then A, a newline and B.
                string error = catalogProvider.CurrentCatalog.GetString("Error Processing Labels:") + Environment.NewLine + Environment.NewLine
                               + string.Join(Environment.NewLine, message.Details);

                await dialogService.ShowErrorAsync(error, new List<string> { catalogProvider.CurrentCatalog.GetString("OK") });
            }
        }

        /// <summary>
        /// Ignores the passed catalog and reads CurrentCatalog instead. It returns early while no
        /// status text has been set, which leaves ProcessingMessage null.
        /// </summary>
        public void Update(NGettext.ICatalog value)
        {
            if (unlocalizedProcessingMessage == null)
            {
                return;
            }

            ProcessingMessage = catalogProvider.CurrentCatalog.GetString(unlocalizedProcessingMessage);
        }
    }
}
