/*
 * Writes exported bytes as a file into a directory that is checked when the exporter is built and
 * again on every export. A PDF format gets a pdf extension and every other format gets xlsx. When
 * the file name is already taken, a numbered suffix is added until a free name is found. Name and
 * Path both report the directory.
 */
using Cybevel.Core.Localization;
using Cybevel.TestPlanAutomation.Peripherals;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace CableAssembly.Models.Peripherals
{
    internal class LocalExporter : IExporter
    {
        private readonly string exportPath;
        private readonly ICatalogProvider catalogProvider;

        /// <summary>
        /// Construction fails with a localized ArgumentException when the directory does not exist,
        /// so an exporter always starts with an existing path.
        /// </summary>
        public LocalExporter(string exportPath, ICatalogProvider catalogProvider)
        {
            this.catalogProvider = catalogProvider;

            if (!Directory.Exists(exportPath))
            {
                throw new ArgumentException(catalogProvider.CurrentCatalog.GetString("The export location is not a valid directory. Export location: {0}.", exportPath));
            }

            this.exportPath = exportPath;
        }

        public string Name => exportPath;

        public string Path => exportPath;

        public async Task ExportAsync(IEnumerable<byte> data, string filename, EExportFormat format)
        {
            string filePath;
            string fileExtension;
            int count = 1;
            
            // Any format value other than PDF falls through to xlsx.
            if (format == EExportFormat.PDF)
            {
                fileExtension = "pdf";
            }
            else
            {
                fileExtension = "xlsx";
            }
            
            filePath = System.IO.Path.Combine(exportPath, filename + "." + fileExtension);

            // The directory is checked again because it may have been removed since construction,
            // and this time the error is an InvalidOperationException.
            if (!Directory.Exists(exportPath))
            {
                throw new InvalidOperationException(catalogProvider.CurrentCatalog.GetString("The export location is not a valid directory. Export location: {0}.", exportPath));
            }

            // The data is turned into an array once, so the enumerable is read a single time.
            byte[] dataBytes = data.ToArray();

            // Example: if "report.pdf" and "report (1).pdf" both exist, the loop tries "report
            // (1).pdf" and then "report (2).pdf", and writes to the second.
            while (File.Exists(filePath))
            {
                filePath = System.IO.Path.Combine(exportPath, filename + " (" + count + ")." + fileExtension);
                count++;
            }

            // FileMode.Create would truncate an existing file, but the loop above has chosen a
            // name that was not present when it was checked.
            FileStream fileStream = new FileStream(filePath, FileMode.Create);
            await fileStream.WriteAsync(dataBytes, 0, dataBytes.Length);
            fileStream.Dispose();
        }
    }
}
