// Stand-in for ModernWpf.Controls.ContentDialog of the ModernWpfUI package (not served).
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ModernWpf.Controls
{
    /// <summary>
    /// A dialog with a title, content and up to three buttons (a button shows when it has a text).
    /// A dialog that stands in a page is shown over its place there; any other dialog is shown
    /// in a window of its own. It stays hidden until it is shown.
    /// </summary>
    public class ContentDialog : ContentControl
    {
        private TaskCompletionSource<ContentDialogResult>? completion;
        private Window? window;
        private ContentPresenter? titlePresenter;
        private Button? primaryButton;
        private Button? secondaryButton;
        private Button? closeButton;

        static ContentDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ContentDialog), new FrameworkPropertyMetadata(typeof(ContentDialog)));
        }

        public ContentDialog()
        {
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Raised when the dialog has been shown.
        /// </summary>
        public event TypedEventHandler<ContentDialog, ContentDialogOpenedEventArgs>? Opened;

        /// <summary>
        /// Raised before the dialog closes; setting Cancel keeps it open.
        /// </summary>
        public event TypedEventHandler<ContentDialog, ContentDialogClosingEventArgs>? Closing;

        /// <summary>
        /// Raised by the primary button; setting Cancel keeps the dialog open.
        /// </summary>
        public event TypedEventHandler<ContentDialog, ContentDialogButtonClickEventArgs>? PrimaryButtonClick;

        /// <summary>
        /// Raised by the secondary button; setting Cancel keeps the dialog open.
        /// </summary>
        public event TypedEventHandler<ContentDialog, ContentDialogButtonClickEventArgs>? SecondaryButtonClick;

        /// <summary>
        /// Raised by the close button; setting Cancel keeps the dialog open.
        /// </summary>
        public event TypedEventHandler<ContentDialog, ContentDialogButtonClickEventArgs>? CloseButtonClick;

        public object? Title { get; set; }

        public string PrimaryButtonText { get; set; } = string.Empty;

        public string SecondaryButtonText { get; set; } = string.Empty;

        public string CloseButtonText { get; set; } = string.Empty;

        /// <summary>
        /// Shows the dialog; the task ends with the button that closed it (None for the close
        /// button, the window's close box or <see cref="Hide"/>). A dialog that stands in a page
        /// is shown in place whatever the placement; one that does not gets its own window.
        /// </summary>
        public Task<ContentDialogResult> ShowAsync(ContentDialogPlacement placement = ContentDialogPlacement.Popup)
        {
            if (completion != null)
            {
                throw new InvalidOperationException("The dialog is already open.");
            }
            completion = new TaskCompletionSource<ContentDialogResult>();
            Task<ContentDialogResult> result = completion.Task;
            Visibility = Visibility.Visible;
            UpdateParts();
            if (Parent != null)
            {
                Opened?.Invoke(this, new ContentDialogOpenedEventArgs());
                return result;
            }

            Window host = new Window
            {
                Content = this,
                Title = Title?.ToString() ?? string.Empty,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current?.MainWindow is { IsVisible: true } owner ? owner : null,
            };
            host.Loaded += (_, _) => Opened?.Invoke(this, new ContentDialogOpenedEventArgs());
            host.Closing += Window_Closing;
            host.Closed += (_, _) => host.Content = null;
            window = host;
            // Modal, but started from the dispatcher so the caller gets the task at once.
            Dispatcher.InvokeAsync(() =>
            {
                if (window == host)
                {
                    host.ShowDialog();
                }
            });
            return result;
        }

        /// <summary>
        /// Closes the dialog with the result None (the Closing handlers may still keep it open).
        /// </summary>
        public void Hide()
        {
            TryClose(ContentDialogResult.None);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            titlePresenter = GetTemplateChild("PART_Title") as ContentPresenter;
            primaryButton = HookButton("PART_PrimaryButton");
            secondaryButton = HookButton("PART_SecondaryButton");
            closeButton = HookButton("PART_CloseButton");
            UpdateParts();
        }

        private Button? HookButton(string name)
        {
            Button? button = GetTemplateChild(name) as Button;
            if (button != null)
            {
                button.Click += Button_Click;
            }
            return button;
        }

        private void UpdateParts()
        {
            if (titlePresenter != null)
            {
                titlePresenter.Content = Title;
                titlePresenter.Visibility = Title == null ? Visibility.Collapsed : Visibility.Visible;
            }
            ShowButton(primaryButton, PrimaryButtonText);
            ShowButton(secondaryButton, SecondaryButtonText);
            ShowButton(closeButton, CloseButtonText);
        }

        private static void ShowButton(Button? button, string text)
        {
            if (button != null)
            {
                button.Content = text;
                button.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ContentDialogResult result = sender == primaryButton ? ContentDialogResult.Primary
                : sender == secondaryButton ? ContentDialogResult.Secondary
                : ContentDialogResult.None;
            TypedEventHandler<ContentDialog, ContentDialogButtonClickEventArgs>? handler = result switch
            {
                ContentDialogResult.Primary => PrimaryButtonClick,
                ContentDialogResult.Secondary => SecondaryButtonClick,
                _ => CloseButtonClick,
            };
            ContentDialogButtonClickEventArgs args = new ContentDialogButtonClickEventArgs();
            handler?.Invoke(this, args);
            if (!args.Cancel)
            {
                TryClose(result);
            }
        }

        private void TryClose(ContentDialogResult result)
        {
            if (completion != null && MayClose())
            {
                Window? host = window;
                window = null;
                host?.Close();
                Complete(result);
            }
        }

        /// <summary>
        /// The window's own close box: the Closing handlers decide as for the buttons.
        /// </summary>
        private void Window_Closing(object? sender, CancelEventArgs e)
        {
            if (window == null)
            {
                // Closed by TryClose, which has asked already.
                return;
            }
            if (!MayClose())
            {
                e.Cancel = true;
                return;
            }
            window = null;
            Complete(ContentDialogResult.None);
        }

        private bool MayClose()
        {
            ContentDialogClosingEventArgs args = new ContentDialogClosingEventArgs();
            Closing?.Invoke(this, args);
            return !args.Cancel;
        }

        private void Complete(ContentDialogResult result)
        {
            Visibility = Visibility.Collapsed;
            TaskCompletionSource<ContentDialogResult>? done = completion;
            completion = null;
            done?.SetResult(result);
        }
    }
}
