/*
 * Wraps one fiber's test results for a bindable view. It copies the results into a list and also
 * exposes them as plain wavelength readings through the interface. It raises PropertyChanged when
 * visibility or the dark-fiber flag changes. Visibility starts as true and is recomputed by
 * UpdateIsVisible.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;

namespace CableAssembly.Results
{
    internal class FiberResultsEntry : IFiberReadingsEntry, INotifyPropertyChanged
    {
        private bool isVisible;
        private bool isDarkFiber;

        public event PropertyChangedEventHandler? PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public FiberResultsEntry(Cable cable, string name, IEnumerable<TestResultEntry> testResults, bool isDarkFiber)
        {
            Cable = cable;
            Name = name;
            TestResults = testResults.ToList();
            IsVisible = true;
            IsDarkFiber = isDarkFiber;
        }

        public Cable Cable
        {
            get; private set;
        }

        public string Name
        {
            get; private set;
        }

        public IReadOnlyList<TestResultEntry> TestResults
        {
            get; private set;
        }

        /// <summary>
        /// Returns the same list as TestResults, so callers using the interface see the test
        /// results as readings without a second copy.
        /// </summary>
        IReadOnlyList<ReadingEntryWithWavelength> IFiberReadingsEntry.Readings
        {
            get => TestResults;
        }

        public bool IsVisible
        {
            get => isVisible;
            private set
            {
                isVisible = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsDarkFiber
        {
            get => isDarkFiber;
            private set
            {
                isDarkFiber = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// With showAllFiberResults true the entry is always visible. Otherwise it is visible only
        /// if some result has Passed or AdvancedSpecificationsPassed explicitly false, and null
        /// counts as not failed. A single result with Passed true and advanced null leaves it
        /// hidden, while adding one with advanced false shows it. An empty list hides it.
        /// </summary>
        public void UpdateIsVisible(bool showAllFiberResults)
        {
            if (showAllFiberResults)
            {
                IsVisible = true;
            }
            else
            {
                IsVisible = TestResults.Any(result => result.Passed.HasValue && !result.Passed.Value ||
                                                      result.AdvancedSpecificationsPassed.HasValue && !result.AdvancedSpecificationsPassed.Value);
            }
        }
    }
}
