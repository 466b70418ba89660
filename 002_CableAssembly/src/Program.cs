/*
 * Entry point that starts the WPF application on an STA thread through a single-instance manager.
 */
using Microsoft.VisualBasic.ApplicationServices;
using System;

namespace CableAssembly
{
    public class EntryPoint
    {
        [STAThread]
        public static void Main(string[] args)
        {
            SingleInstanceManager manager = new SingleInstanceManager();
            manager.Run(args);
        }
    }
}
