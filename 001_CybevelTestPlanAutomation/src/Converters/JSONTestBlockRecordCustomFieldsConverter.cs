/*
 * Reads a JSON array of custom-field objects into a list by walking the tokens by hand. The id and
 * name values are stored on a pending entry, and an isMandatory property completes that entry,
 * adds it to the list and starts a new one.
 */
using Cybevel.TestPlanAutomation.TestPlans;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class JSONTestBlockRecordCustomFieldsConverter : JsonConverter<List<CustomFieldWithID>>
    {
        public override List<CustomFieldWithID> Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            List<CustomFieldWithID> customFields = new();
            CustomFieldWithID customField = new();
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.PropertyName)
                {
                    string propertyName = reader.GetString()!;
                    // This moves the reader from the property name onto its value, so the switch
                    // reads the value.
                    reader.Read();
                    switch (propertyName)
                    {
                        case "id":
                            customField.ID = reader.GetInt32();
                            break;
                        case "name":
                            customField.Name = reader.GetString()!;
                            break;
                        // Property order matters: fields after isMandatory go into the next entry.
                        // For example, {"isMandatory":true,"id":3} adds an entry with a default ID
                        // and leaves 3 on a pending entry, which is added only if another
                        // isMandatory follows.
                        case "isMandatory":
                            customField.IsMandatory = reader.GetBoolean();
                            customFields.Add(customField);
                            customField = new();
                            break;
                        default:
                            break;
                    }
                }
                else if (reader.TokenType == JsonTokenType.EndArray)
                {
                    // The first EndArray ends reading and leaves the reader on the array's last
                    // token. An object without isMandatory adds nothing.
                    return customFields;
                }
            }
            return customFields;
        }

        public override void Write(Utf8JsonWriter writer, List<CustomFieldWithID> value, JsonSerializerOptions options)
        {
            throw new System.NotImplementedException();
        }
    }
}
