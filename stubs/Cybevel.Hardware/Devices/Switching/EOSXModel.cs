// Stand-in for Cybevel.Hardware.Devices.Switching.EOSXModel of the maker's instrument library.
namespace Cybevel.Hardware.Devices.Switching
{
    /// <summary>
    /// Model of an optical switch (OSX). No model is named by the callers.
    /// </summary>
    public enum EOSXModel
    {
    }
}
