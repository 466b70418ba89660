using Cybevel.TestPlanAutomation.Peripherals;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Printing;
using System.Threading.Tasks;

namespace CableAssembly.Models.Peripherals
{
    /// <summary>
    /// Prints label data on a local print queue by handing a temporary file to an external print
    /// application.
    /// </summary>
    internal class LocalPrinter : IPrinter
    {
        private readonly PrintQueue printer;
        private readonly string printApplicationPath;

        // Temp files of print calls still running; CleanTempFiles leaves these in place.
        private static readonly HashSet<string> activeFilePaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public LocalPrinter(PrintQueue printer, string printApplicationPath)
        {
            this.printer = printer;
            this.printApplicationPath = printApplicationPath;
        }

        public string Address => printer.Location;

        public string Name => printer.Name;

        public async Task PrintAsync(IEnumerable<byte> data)
        {
            Process printProcess;
            PrintSystemJobInfo? printLabelJob = null;
            Stopwatch printMonitorStopWatch;
            string? activeFilePath = null;

            try
            {
                printMonitorStopWatch = new Stopwatch();

                //Save label file to be printed to temporary directory
                byte[] dataBytes = data.ToArray();
                
                // The "cybevel-ca." prefix is what CleanTempFiles matches, so both must change
                // together.
                string filePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cybevel-ca." + Path.GetRandomFileName());
                string fileName = Path.GetFileName(filePath);
                lock (activeFilePaths)
                {
                    activeFilePaths.Add(filePath);
                }
                activeFilePath = filePath;
                
                FileStream fileStream = new FileStream(filePath, FileMode.Create);
                await fileStream.WriteAsync(dataBytes, 0, dataBytes.Length);
                fileStream.Dispose();

                //create external process to spawn for printing.
                //The external print application provides a CLI interface for doing the printing,
                //which requires spawning an external process to invoke this CLI for every print.
                //The only caveat here is that we need to make sure that the file we give to the process is deleted
                //afterwards (so that we don't leave tons of garbage label files all over the temp directory).
                printProcess = new Process();
                ProcessStartInfo processStartInfo = new ProcessStartInfo()
                {
                    FileName = printApplicationPath,
                    Arguments = "/t \"" + filePath + "\" \"" + Name + "\"",
                };

                printProcess.StartInfo = processStartInfo;

                printProcess.Start();

                //We need to wait for the process to terminate before doing anything,
                //since the OS requires that the process terminate before spawning the print job.
                await Task.Run(() => printProcess.WaitForExit());

                //spin waiting on the print job for a max time of 1 second in case something goes terribly wrong.
                //the jobs should be basically instantaneous in most cases to show up so this is reasonable.
                printMonitorStopWatch.Start();
                // Finds the job by matching its name to the temp file name; if none appears within
                // 1000 ms the method returns without waiting for printing.
                while (printMonitorStopWatch.ElapsedMilliseconds < 1000 && printLabelJob == null)
                {
                    await Task.Delay(10);

                    PrintJobInfoCollection printJobInfoCollection = printer.GetPrintJobInfoCollection();
                    foreach (PrintSystemJobInfo job in printJobInfoCollection)
                    {
                        if (job.Name == fileName)
                        {
                            printLabelJob = job;
                            break;
                        }
                    }
                }

                printMonitorStopWatch.Stop();

                //if a print job is set we can spin further waiting for it to finish, as it gets deleted when it's delivered.
                if (printLabelJob != null)
                {
                    printLabelJob.Refresh(); //initial refresh seems necessary, as the initial job is returned in an "Unknown" state

                    // A job that never reaches deleted, completed or printed keeps this loop
                    // polling every 10 ms with no time limit.
                    while (!printLabelJob.IsDeleted && !printLabelJob.IsCompleted && !printLabelJob.IsPrinted)
                    {
                        await Task.Delay(10);
                        printLabelJob.Refresh();
                    }
                }
            }
            finally
            {
                //Clean the temp file directory.
                if (activeFilePath != null)
                {
                    lock (activeFilePaths)
                    {
                        activeFilePaths.Remove(activeFilePath);
                    }
                }
                CleanTempFiles();
            }
        }

        /// <summary>
        /// Deletes every matching temp file, except those of print calls in this process still running.
        /// Files still in use are skipped silently.
        /// </summary>
        private void CleanTempFiles()
        {
            string[] filePaths = Directory.GetFiles(
                Path.GetTempPath(),
                "cybevel-ca.*");

            foreach (string filePath in filePaths)
            {
                lock (activeFilePaths)
                {
                    if (activeFilePaths.Contains(filePath))
                    {
                        continue;
                    }
                }

                try
                {
                    File.Delete(filePath);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
