/*
 * Builds a fixed snapshot of a composite device from its name and from the name, serial number and
 * kind of its first subdevice, and refuses any first subdevice that is neither IRLM nor IPTM.
 */
using System;
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Devices.Polarity;

namespace CableAssembly.Models.Hardware
{
    internal class CompositeDeviceRecord
    {
        public CompositeDeviceRecord(ICompositeDevice compositeDevice)
        {
            // Only the subdevice at index 0 is read, and any further subdevices play no part in
            // the record.
            IDevice subdevice = compositeDevice.Subdevices[0];

            this.Name = compositeDevice.Name;
            this.SubdeviceName = subdevice.Name;
            this.SubdeviceSerialNumber = subdevice.SerialNumber;

            // The IRLM test runs first, so a subdevice that implements both IRLM and IPTM is
            // recorded as RLM.
            if (subdevice is IRLM)
            {
                this.SubdeviceType = ESubdeviceType.RLM;
            }
            else if (subdevice is IPTM)
            {
                this.SubdeviceType = ESubdeviceType.PTM;
            }
            else
            { 
                // Throwing here means a record never exists with an unset SubdeviceType.
                throw new NotSupportedException("Subdevice type " + subdevice.GetType().Name + " is not supported.");
            }
        }

        /// <summary>
        /// Gets the name of the device as set in XNS.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// These values are set once in the constructor, and the private setters keep them from
        /// changing afterwards.
        /// </summary>
        public string SubdeviceName { get; private set; }

        public string SubdeviceSerialNumber { get; private set; }

        public ESubdeviceType SubdeviceType { get; private set; }
    }
}
