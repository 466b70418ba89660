// Stand-in for Cybevel.Hardware.Devices.Power.IPowerMeterWithReferencePersistence of the maker's instrument library.
namespace Cybevel.Hardware.Devices.Power
{
    /// <summary>
    /// A meter that must be told to keep its IL references in non-volatile memory.
    /// </summary>
    public interface IPowerMeterWithReferencePersistence
    {
        /// <summary>
        /// Whether references were taken that are not saved yet.
        /// </summary>
        bool RequiresILReferenceSave { get; }

        /// <exception cref="Exceptions.UnableToPersistILReferenceException">The meter could not save them.</exception>
        Task SaveILReferencesAsync(CancellationToken cancellationToken);
    }
}
