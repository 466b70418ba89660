/*
 * Uses the Visual Basic application framework to keep one instance running. The first launch
 * creates and runs the WPF App. A later launch calls Activate on that existing App instead of
 * starting a new one.
 */
using Microsoft.VisualBasic.ApplicationServices;
using System.Windows;

namespace CableAssembly
{
    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        private App _app;
        public SingleInstanceManager()
        {
            IsSingleInstance = true;
        }
        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
        {
            _app = new App();
            _app.Run();
            // Returning false stops the base framework from starting its own Windows Forms loop
            // after the WPF app has exited.
            return false;
        }
        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            _app.Activate();
        }
    }
}
