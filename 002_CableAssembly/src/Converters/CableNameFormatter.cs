using System;
using System.Linq;
using System.Text.RegularExpressions;
using CableAssembly.Models.API;

namespace CableAssembly.Converters
{
    /// <summary>
    /// Formatter to put letter A and/or B at the end of the cable name and remove 
    /// existing A/B letters from the name.
    /// </summary>
    internal class CableNameFormatter
    {
        /// <summary>
        /// Removes the letters a/A and b/B from the cable name and appends " A", " B" or " A/B" 
        /// depending on which of those letters the name contains. If the name contains both, 
        /// slashes are removed as well. A name without these letters is returned unchanged.
        /// </summary>
        /// <param name="cableName">Cable name, which derived from api.</param>
        /// <returns>Cable name, with the A/B suffix if needed.</returns>
        public string CapitalizeEnds(string cableName)
        {
            // Returned unchanged when the name contains no A or B letters.
            string cableNameTemp = cableName;
            // The test is case-insensitive, and every a or b anywhere in the name counts, not only
            // at the end.
            bool containsA = (cableName.Contains('a') || cableName.Contains('A'));
            bool containsB = (cableName.Contains('b') || cableName.Contains('B'));

            // Example: "A/B 3" becomes " 3 A/B". Slashes are stripped only in this branch where
            // both letters are present.
            if (containsA & containsB)
            {
                cableNameTemp = Regex.Replace(cableNameTemp, "[aAbB/]", "") + " A/B";
            }
            else if(containsA)
            {
                // Example: "12-a" becomes "12- A".
                cableNameTemp = Regex.Replace(cableNameTemp, "[aA]", "") + " A";
            }
            else if(containsB)
            {
                cableNameTemp = Regex.Replace(cableNameTemp, "[bB]", "") + " B";
            }

            return cableNameTemp;
        }
    }
}
