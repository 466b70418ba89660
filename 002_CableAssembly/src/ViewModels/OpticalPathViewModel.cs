/*
 * Holds one optical path as fixed values: a fiber name, an output, an optional channel on each of
 * two switches and a detector. Only the constructor assigns them.
 */
using CableAssembly.Messages;
using Cybevel.Core;
using Cybevel.Core.Localization;
using Cybevel.Core.Logging;
using System.Windows;

namespace CableAssembly.ViewModels;
internal class OpticalPathViewModel
{
    public OpticalPathViewModel(string fiber, int output, int? switch1Channel, int? switch2Channel, int detector)
    {
        Fiber = fiber;
        Output = output;
        Switch1Channel = switch1Channel;
        Switch2Channel = switch2Channel;
        Detector = detector;
    }

    public string Fiber { get; private set; }
    public int Output { get; private set; }
    public int? Switch1Channel { get; private set; }
    public int? Switch2Channel { get; private set; }
    public int Detector { get; private set; }  
}
