// Stand-in for the ContentDialog enums and event arguments of ModernWpf.Controls in the ModernWpfUI package (not served).
using System.ComponentModel;

namespace ModernWpf.Controls
{
    /// <summary>
    /// The button that closed a <see cref="ContentDialog"/>.
    /// </summary>
    public enum ContentDialogResult
    {
        None,
        Primary,
        Secondary,
    }

    /// <summary>
    /// Where a <see cref="ContentDialog"/> is shown: in a window of its own or where it stands.
    /// </summary>
    public enum ContentDialogPlacement
    {
        Popup,
        InPlace,
    }

    /// <summary>
    /// Arguments of <see cref="ContentDialog.Opened"/>.
    /// </summary>
    public sealed class ContentDialogOpenedEventArgs : EventArgs
    {
        internal ContentDialogOpenedEventArgs()
        {
        }
    }

    /// <summary>
    /// Arguments of <see cref="ContentDialog.Closing"/>: Cancel keeps the dialog open.
    /// </summary>
    public sealed class ContentDialogClosingEventArgs : CancelEventArgs
    {
        internal ContentDialogClosingEventArgs()
        {
        }
    }

    /// <summary>
    /// Arguments of the button click events: Cancel keeps the dialog open.
    /// </summary>
    public sealed class ContentDialogButtonClickEventArgs : CancelEventArgs
    {
        internal ContentDialogButtonClickEventArgs()
        {
        }
    }
}
