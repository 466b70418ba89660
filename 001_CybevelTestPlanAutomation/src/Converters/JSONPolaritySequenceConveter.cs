/*
 * Stores the polarity sequence as a JSON number: 1 is Separate, 2 is BeforeILRL and 3 is WithILRL.
 * Read and Write use the same numbering, so values round-trip.
 */
using Cybevel.TestPlanAutomation.TestPlans.Wizard;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class JSONPolaritySequenceConveter : JsonConverter<EPolaritySequence>
    {
        public override EPolaritySequence Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            // GetInt32 needs a number token, so a quoted "2" throws InvalidOperationException; a
            // number too large for an int also fails here.
            int json = reader.GetInt32()!;
            switch (json)
            {
                case 1:
                    return EPolaritySequence.Separate;
                case 2:
                    return EPolaritySequence.BeforeILRL;
                case 3:
                    return EPolaritySequence.WithILRL;
                default:
                    // Numbers other than 1 to 3 throw NotImplementedException.
                    throw new System.NotImplementedException();
            }
        }

        public override void Write(Utf8JsonWriter writer, EPolaritySequence value, JsonSerializerOptions options)
        {
            // These numbers must stay paired with the ones in Read; otherwise a written value
            // would read back as a different sequence or throw.
            switch (value)
            {
                case EPolaritySequence.Separate:
                    writer.WriteNumberValue(1);
                    break;
                case EPolaritySequence.BeforeILRL:
                    writer.WriteNumberValue(2);
                    break;
                case EPolaritySequence.WithILRL:
                    writer.WriteNumberValue(3);
                    break;
                default:
                    throw new System.NotImplementedException();
            }
        }
    }
}
