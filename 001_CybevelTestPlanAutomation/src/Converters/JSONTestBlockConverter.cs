/*
 * Picks the concrete block type while reading JSON. The value is buffered in a JsonDocument and
 * its property names are collected; it is deserialized as CompositeTestBlock when every property
 * that type requires is present, and as a plain TestBlock otherwise. Write serializes by runtime
 * type, so a composite block's own properties are written too.
 */
using Cybevel.Core.Utility;
using Cybevel.TestPlanAutomation.TestPlans;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    public class JSONTestBlockConverter : JsonConverter<TestBlock>
    {
        private readonly JSONSerializationHelper jsonSerializationHelper;

        public JSONTestBlockConverter()
        {
            jsonSerializationHelper = new JSONSerializationHelper();
        }

        public override TestBlock Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            using JsonDocument doc = JsonDocument.ParseValue(ref reader);
            JsonElement root = doc.RootElement;
            HashSet<string> jsonProperties = jsonSerializationHelper.GetJSONProperties(root);
            // The inner calls use options that the helper builds with this converter passed in. If
            // those options still held this converter, Deserialize<TestBlock> would call Read
            // again without end.
            JsonSerializerOptions newOptions = jsonSerializationHelper.CreateSerializerOptionsWithoutConverter(options, this);
            if (jsonSerializationHelper.GetRequiredProperties(typeof(CompositeTestBlock), options).IsSubsetOf(jsonProperties))
            {
                // GetRawText copies the JSON out before the using statement disposes the document.
                return JsonSerializer.Deserialize<CompositeTestBlock>(root.GetRawText(), newOptions)!;
            }
            return JsonSerializer.Deserialize<TestBlock>(root.GetRawText(), newOptions)!;
        }

        public override void Write(Utf8JsonWriter writer, TestBlock value, JsonSerializerOptions options)
        {
            JsonSerializerOptions newOptions = jsonSerializationHelper.CreateSerializerOptionsWithoutConverter(options, this);
            JsonSerializer.Serialize(writer, value, value.GetType(), newOptions);
        }
    }
}
