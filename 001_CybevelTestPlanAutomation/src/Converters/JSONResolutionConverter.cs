/*
 * Reads a resolution from a JSON number code; 1, 2 and 3 map in that order to FourPointFive,
 * TwoPointFive and TwoDecimalTwo.
 */
using Cybevel.Hardware.Devices.Power;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class JSONResolutionConverter : JsonConverter<EResolution>
    {
        public override EResolution Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            // The code must be a JSON number: a quoted "1" makes GetInt32 throw
            // InvalidOperationException, and any code outside 1 to 3, such as 0, throws
            // ArgumentException.
            int json = reader.GetInt32()!;
            switch (json)
            {
                case 1:
                    return EResolution.FourPointFive;
                case 2:
                    return EResolution.TwoPointFive;
                case 3:
                    return EResolution.TwoDecimalTwo;
                default:
                    throw new ArgumentException("Unsupported resolution.");
            }
        }

        public override void Write(Utf8JsonWriter writer, EResolution value, JsonSerializerOptions options)
        {
            throw new System.NotImplementedException();
        }
    }
}
