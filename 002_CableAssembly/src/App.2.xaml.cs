/*
 * Subscribes the app to the static Script barcode and message events on startup and unsubscribes
 * them on exit. Each handler queues its work on the UI dispatcher before it touches the shared
 * ProcessData in Process.Data. A message is added to the test summary text, followed by a newline.
 * A barcode becomes the serial number, and then Production.SearchTSNum runs.
 */
using CableAssembly.Models;
using NGettext;
using NGettext.Loaders;
using Cybevel.Core;
using Cybevel.Core.Utility;
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace CableAssembly
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            Script.BarcodeEvent += this.Script_BarcodeEvent;
            Script.MessageEvent += this.Script_MessageEvent;
            base.OnStartup(e);
        }

        private async void Script_MessageEvent(object? sender, MessageEventArgs e)
        {
            await Dispatcher.BeginInvoke(() =>
            {
                ((CableAssembly.ProcessData)Process.Data).m_TestSummaryMessage += e.Message + Environment.NewLine;
            });

        }

        private async void Script_BarcodeEvent(object? sender, BarcodeEventArgs e)
        {
            await Dispatcher.BeginInvoke(() =>
            {
                ((CableAssembly.ProcessData)Process.Data).m_SerialNumber = e.Barcode;
                // The search runs only after the serial number is stored, so it sees the value
                // that was just scanned.
                Production.SearchTSNum();
            });
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Removing the handlers stops the static events from keeping a reference to this App.
            Script.BarcodeEvent -= this.Script_BarcodeEvent;
            Script.MessageEvent -= this.Script_MessageEvent;
            base.OnExit(e);
        }
    }
}
