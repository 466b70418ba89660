/*
 * Remembers one non-polarity test block as the current reference and decides whether a later block
 * can keep using it. Callers set the reference with TrackReference, then pass each new block to
 * ClearTrackedReferenceIfReferencesNotCompatible, which drops the reference when the comparison
 * fails. The comparison reads only the first procedure of each block's specification.
 */
using Cybevel.TestPlanAutomation.TestPlans;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CableAssembly.Models.Testing {
    internal class ReferenceTracker {

        public ReferenceTracker() {
            HasTrackedReference = false;
            ReferencedTestBlock = null;
        }

        public bool HasTrackedReference { get; private set; }

        public TestBlock? ReferencedTestBlock { get; private set; }

        public void ClearTrackedReference() {
            HasTrackedReference = false;
            ReferencedTestBlock = null;
        }

        public void TrackReference(TestBlock testBlock) {

            if (testBlock.Type == ETestBlockType.Polarity) {
                // Rejected so a polarity block never becomes the reference; the current reference
                // is left unchanged.
                throw new ArgumentException("Invalid test block. Cannot track reference for polarity test block.", nameof(testBlock));
            }

            HasTrackedReference = true;
            ReferencedTestBlock = testBlock;
        }

        /// <summary>
        /// An empty tracker or a null block counts as incompatible, so calling this on an empty
        /// tracker just leaves it empty.
        /// </summary>
        public void ClearTrackedReferenceIfReferencesNotCompatible(TestBlock testBlock) {
            if (!DetermineIfReferencesAreCompatible(testBlock)) {
                ClearTrackedReference();
            }
        }

        private bool DetermineIfReferencesAreCompatible(TestBlock testBlock) {

            // Blocks from different test plans, compared by parent plan UUID, are never
            // compatible.
            if (ReferencedTestBlock == null || testBlock == null || ReferencedTestBlock.ParentTestPlan.UUID != testBlock.ParentTestPlan.UUID) {
                return false;
            }

            var fiberMapA = ReferencedTestBlock.Specification!.Procedures[0].FiberToOpticalPathReferenceMap;
            var fiberMapB = testBlock.Specification!.Procedures[0].FiberToOpticalPathReferenceMap;

            // A missing fiber map on either side, or a polarity block under test, counts as
            // compatible without any comparison of paths or wavelengths.
            if (fiberMapA == null || fiberMapB == null || testBlock.Type == ETestBlockType.Polarity) {
                return true;
            }

            // Keys must match in the same enumeration order, not just as sets.
            var fiberKeyEquality = fiberMapA.Keys.SequenceEqual(fiberMapB.Keys);

            if (!fiberKeyEquality) {
                return false;
            }

            foreach (var fiberKey in fiberMapA.Keys) {

                var opticalPathA = fiberMapA[fiberKey];
                var opticalPathB = fiberMapB[fiberKey];

                if (opticalPathA.Detector != opticalPathB.Detector) {
                    return false;
                }

                if(opticalPathA.TJ1Length != opticalPathB.TJ1Length) {
                    return false;
                }

                if (opticalPathA.TJ2Length != opticalPathB.TJ2Length) {
                    return false;
                }

                if (SwitchPathsDiffer(opticalPathA.Switches, opticalPathB.Switches)) {
                    return false;
                }
            }

            // Wavelengths must also match element by element in the same order.
            var wavelengthsEquality = ReferencedTestBlock.Specification!.Procedures[0].Wavelengths.SequenceEqual(testBlock.Specification!.Procedures[0].Wavelengths);

            if (!wavelengthsEquality) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Pair order does not matter: [(1,A),(2,B)] and [(2,B),(1,A)] have equal counts and each
        /// pair is found, so they do not differ. A count mismatch counts as a difference at once.
        /// </summary>
        private bool SwitchPathsDiffer(List<SwitchAndChannelPair> switches1, List<SwitchAndChannelPair> switches2) {

            if (switches1.Count != switches2.Count) {
                return true;
            }

            foreach (var switch1 in switches1) {

                if (switches2.Any(switch2 =>
                    switch1.SwitchIndex == switch2.SwitchIndex &&
                    switch1.Channel == switch2.Channel)) {
                    // All good!
                    continue;
                } else {
                    return true;
                }
            }

            return false;
        }
    }
}
