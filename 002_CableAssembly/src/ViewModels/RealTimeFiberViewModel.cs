/*
 * Carries one fiber choice for the real-time view: its name and whether it failed or is selected,
 * all fixed at construction.
 */
using System.Windows;

namespace CableAssembly.ViewModels;
internal class RealTimeFiberViewModel
{
    public RealTimeFiberViewModel(string fiber, bool failed, bool selected)
    {
        Fiber = fiber;
        Failed = failed;
        Selected = selected;
    }

    public string Fiber { get; private set; }
    public bool Selected { get; private set; }
    public bool Failed { get; private set; }
    
}
