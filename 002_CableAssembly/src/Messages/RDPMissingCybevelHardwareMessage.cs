using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.Requirements;
using System.Collections.Generic;

namespace CableAssembly.Messages
{
    /// <summary>
    /// Signals missing or incompatible Cybevel hardware to satisfy <see cref="RDPRequirements"/>.
    /// </summary>
    /// <param name="rdpHardwareRequirementsEvaluationResults">RDP hardware requirements evaluation results.</param>
    internal class RDPMissingCybevelHardwareMessage
    {
        /// <summary>
        /// The list is stored by reference, not copied. Later changes the sender makes to the same
        /// list are visible to receivers.
        /// </summary>
        public RDPMissingCybevelHardwareMessage(IReadOnlyList<HardwareRequirementsEvaluationResult<ERDPRequirementFailureReason>> rdpHardwareRequirementsEvaluationResults)
        {
            RDPHardwareRequirementsEvaluationResults = rdpHardwareRequirementsEvaluationResults;
        }

        /// <summary>
        /// Gets the RDP hardware requirements evaluation results.
        /// </summary>
        public IReadOnlyList<HardwareRequirementsEvaluationResult<ERDPRequirementFailureReason>> RDPHardwareRequirementsEvaluationResults { get; private set; }
    }
}
