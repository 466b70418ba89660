// Stand-in for ModernWpf.TypedEventHandler<TSender, TResult> of the ModernWpfUI package (not served).
namespace ModernWpf
{
    /// <summary>
    /// Event handler whose sender is typed (the dialog or repeater that raised the event).
    /// </summary>
    public delegate void TypedEventHandler<in TSender, in TResult>(TSender sender, TResult args);
}
