/*
 * Builds the list of available cultures, once at construction, from the names of the
 * subdirectories of a "locale" folder. Each directory name is passed to CultureInfo, and names it
 * rejects are skipped. If the folder is missing, the list stays empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace CableAssembly.Models
{
    internal class CulturesManager
    {
        private List<CultureInfo> cultures;

        public CulturesManager()
        {
            RefreshCultures();
        }

        public IReadOnlyList<CultureInfo> Cultures
        {
            get
            {
                return cultures;
            }
        }

        private void RefreshCultures()
        {
            cultures = new List<CultureInfo>();

            // The path is relative, so it resolves against the process's current working
            // directory.
            if (Directory.Exists("locale"))
            {
                string[] cultureNames = Directory.GetDirectories("locale");

                IEnumerable<DirectoryInfo> directories = cultureNames.Select(path => new DirectoryInfo(path));
                foreach (DirectoryInfo directoryInfo in directories)
                {
                    string name = directoryInfo.Name;

                    try
                    {
                        cultures.Add(new CultureInfo(name));
                    }
                    catch (Exception)
                    {
                        // Must have an invalid name
                    }
                }
            }
        }
    }
}
