/*
 * Maps the test block type enum to and from its JSON string form for System.Text.Json. Reading
 * accepts two spellings each for ILRL and for Polarity, but writing emits only one, so a value
 * read as "RL1" is written back as "IL/RL" and "PT1" as "Polarity".
 */
using Cybevel.TestPlanAutomation.TestPlans;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    class JSONTestBlockTypeConverter : JsonConverter<ETestBlockType>
    {
        public override ETestBlockType Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            switch (reader.GetString())
            {
                case "RL1":
                case "IL/RL":
                    return ETestBlockType.ILRL;
                case "PT1":
                case "Polarity":
                    return ETestBlockType.Polarity;
                case "Polarity/IL/RL": return ETestBlockType.PolarityAndILRL;
                // Any other string, including a JSON null (GetString gives null), lands here and
                // throws, so an unrecognised block type fails the whole deserialization.
                default: throw new NotImplementedException();
            }
        }

        public override void Write(Utf8JsonWriter writer, ETestBlockType value, JsonSerializerOptions options)
        {
            switch (value)
            {
                case ETestBlockType.ILRL: writer.WriteStringValue("IL/RL"); break;
                case ETestBlockType.Polarity: writer.WriteStringValue("Polarity"); break;
                case ETestBlockType.PolarityAndILRL: writer.WriteStringValue("Polarity/IL/RL"); break;
                default: throw new NotImplementedException();
            }
        }
    }
}
