/*
 * Adds return loss meter operations on top of the IRLM text query channel. They check whether the
 * meter knows the peak height mode command, read and set that mode, and measure the multimode peak
 * height to store a reference length. Every operation first requires an initialized meter. The
 * mode operations also consult a support cache keyed by serial number, which is shared by every
 * meter in the process and emptied only by ClearPeakHeightModeCache. Replies that differ from what
 * was sent or expected become UnexpectedDeviceResponseException, with text localized through the
 * catalog provider.
 */
using Cybevel.Core.Localization;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Devices.Extensions
{
    internal static class RLMExtensions
    {
        /// <summary>
        /// One converter is shared by every call; it holds no fields.
        /// </summary>
        private static readonly PeakHeightModeConverter peakHeightModeConverter = new PeakHeightModeConverter();
        /// <summary>
        /// True when the meter accepts the peak height mode query. Meters with the same serial
        /// number share one entry, and entries never expire on their own.
        /// </summary>
        private static readonly Dictionary<string, bool> rlmToSupportsPeakHeightModesMap = new Dictionary<string, bool>();

        public static void ClearPeakHeightModeCache()
        {
            rlmToSupportsPeakHeightModesMap.Clear();
        }

        public static async Task<bool> GetSupportsPeakHeightModesAsync(this IRLM rlm, ICatalogProvider catalogProvider, CancellationToken cancellationToken = default)
        {
            ThrowExceptionIfUninitialized(rlm, catalogProvider);

            // A cached answer skips the device query, so a meter checked once is not asked again
            // until the cache is cleared.
            if (rlmToSupportsPeakHeightModesMap.TryGetValue(rlm.SerialNumber, out bool supportsPeakHeightModes))
            {
                return supportsPeakHeightModes;
            }

            var response = await rlm.QueryAsync("DUT:CON:TYPE?" + Environment.NewLine, cancellationToken);
            // A meter that doesn't know the command replies with the standard error -113
            // "Undefined header". Any other reply, even an unexpected one, counts as support.
            supportsPeakHeightModes = !response.Contains("-113,\"Undefined header\"");

            rlmToSupportsPeakHeightModesMap[rlm.SerialNumber] = supportsPeakHeightModes;

            return supportsPeakHeightModes;
        }

        public static async Task<EPeakHeightMode> GetPeakHeightModeAsync(this IRLM rlm, ICatalogProvider catalogProvider, CancellationToken cancellationToken = default)
        {
            ThrowExceptionIfUninitialized(rlm, catalogProvider);
            // With an empty cache, DUT:CON:TYPE? is sent twice: once for the support check and
            // once below.
            await ThrowExceptionIfPeakHeightModesNotSupportedAsync(rlm, catalogProvider, cancellationToken);

            var response = await rlm.QueryAsync("DUT:CON:TYPE?" + Environment.NewLine, cancellationToken);

            try
            {
                // Only the exact reply upc or apc converts; whitespace or any other text falls
                // into the catch.
                return peakHeightModeConverter.ToEnum(response);
            }
            catch (ArgumentException)
            {
                // The converter's ArgumentException is replaced by a device response error that
                // names the meter and carries the raw reply.
                throw new UnexpectedDeviceResponseException(rlm, catalogProvider.CurrentCatalog.GetString("Unexpected {0} response to peak height mode query. Expected upc or apc. Received: {1}", rlm.Name, response));
            }
        }

        public static async Task SetPeakHeightModeAsync(this IRLM rlm, EPeakHeightMode peakHeightMode, ICatalogProvider catalogProvider, CancellationToken cancellationToken = default)
        {
            ThrowExceptionIfUninitialized(rlm, catalogProvider);
            await ThrowExceptionIfPeakHeightModesNotSupportedAsync(rlm, catalogProvider, cancellationToken);

            var peakHeightModeCommandValue = peakHeightModeConverter.ToString(peakHeightMode);
            // The mode is set, completion is awaited with *OPC and the mode is read back, all in
            // one line. *OPC itself sends no reply, so the only answer is the read-back mode.
            var response = await rlm.QueryAsync("DUT:CON:TYPE " + peakHeightModeCommandValue + ";*OPC;DUT:CON:TYPE?" + Environment.NewLine, cancellationToken);

            // The comparison is exact. For example, setting Internal sends "apc", and any reply
            // other than "apc" is reported.
            if (response != peakHeightModeCommandValue)
            {
                throw new UnexpectedDeviceResponseException(rlm, catalogProvider.CurrentCatalog.GetString("Unexpected {0} response setting peak height mode. Expected: {1}. Received: {2}.", rlm.Name, peakHeightModeCommandValue, response));
            }
        }

        public static async Task ReferenceMultimodePeakHeightAndSetReferenceLengthAsync(this IRLM rlm, double length, ICatalogProvider catalogProvider, CancellationToken cancellationToken = default)
        {
            // Formats with one decimal place and the invariant culture so the device always sees a
            // dot, e.g. 12.34 becomes "12.3"; the final check compares the reply against this same
            // string.
            var lengthString = length.ToString("F1", CultureInfo.InvariantCulture);

            if (!rlm.IsInitialized)
            {
                throw new InvalidOperationException(catalogProvider.CurrentCatalog.GetString("{0} is uninitialized.", rlm.Name));
            }

            if (!Cybevel.Hardware.Devices.ReturnLoss.Extensions.RLMExtensions.IsMultimodeRLM100(rlm))
            {
                throw new ArgumentException(catalogProvider.CurrentCatalog.GetString("{0} must be a multimode RLM-100 to measure the peak height and set the reference length.", rlm.Name));
            }

            int wavelength = rlm.Wavelengths[0];

            // Measures the reference at the first wavelength and reads back "Length,Peak Height",
            // e.g. "5.0,-14.23".
            var response = await rlm.QueryAsync(string.Format("REF:RL;*OPC;REF:RL? {0}", wavelength), cancellationToken);
            var values = response.Split(',');

            // A reply with more or fewer than two comma-separated fields throws.
            if (values.Length != 2)
            {
                throw new UnexpectedDeviceResponseException(rlm, catalogProvider.CurrentCatalog.GetString("Unexpected {0} response when measuring the peak height and setting the reference length. Response does not match the \"Length,Peak Height\" format expected. Received: {1}", rlm.Name, response));
            }

            // This only validates the peak height; the parsed number is discarded, and values[1]
            // is sent on as the device's own text.
            if (!double.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            {
                throw new UnexpectedDeviceResponseException(rlm, catalogProvider.CurrentCatalog.GetString("Unexpected {0} response when measuring the peak height and setting the reference length. Peak Height value is not a valid number. Received: {1}", rlm.Name, values[1]));
            }

            // Writes the new length with the measured peak height, e.g. "REF:RL
            // 12.3,-14.23,<wavelength>", then reads the stored length back.
            response = await rlm.QueryAsync(string.Format("REF:RL {0},{1},{2};*OPC;REF:RL?", lengthString, values[1], wavelength), cancellationToken);

            // Surrounding whitespace is ignored, but the reply must otherwise equal lengthString
            // exactly.
            if (response.Trim() != lengthString)
            {
                throw new UnexpectedDeviceResponseException(rlm, catalogProvider.CurrentCatalog.GetString("Unexpected {0} response when measuring the peak height and setting the reference length. Expected: {1}. Received: {2}.", rlm.Name, lengthString, response));
            }
        }

        private static void ThrowExceptionIfUninitialized(this IRLM rlm, ICatalogProvider catalogProvider)
        {
            if (!rlm.IsInitialized)
            {
                throw new InvalidOperationException(catalogProvider.CurrentCatalog.GetString("{0} is uninitialized.", rlm.Name));
            }
        }

        /// <summary>
        /// Goes through the shared cache, so the device is queried only on a cache miss.
        /// </summary>
        private static async Task ThrowExceptionIfPeakHeightModesNotSupportedAsync(this IRLM rlm, ICatalogProvider catalogProvider, CancellationToken cancellationToken)
        {
            if (!await GetSupportsPeakHeightModesAsync(rlm, catalogProvider, cancellationToken))
            {
                throw new InvalidOperationException(catalogProvider.CurrentCatalog.GetString("{0} does not support peak height mode operations.", rlm.Name));
            }
        }
    }
}
