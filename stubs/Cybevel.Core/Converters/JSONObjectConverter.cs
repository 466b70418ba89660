// Stand-in for Cybevel.Core.Converters.JSONObjectConverter of the maker's core library.
using Cybevel.Core.Utility;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Cybevel.Core.Converters
{
    /// <summary>
    /// Reads JSON values held in <see cref="object"/> slots (such as recorded call arguments and results) back
    /// into concrete types. A JSON object becomes the first of the given types it fits, a JSON array the first
    /// of the given list types whose elements all fit; numbers, strings and booleans become int, long, double,
    /// string and bool. A value that fits none of the types stays a <see cref="JsonElement"/>.
    /// </summary>
    public class JSONObjectConverter : JsonConverter<object>
    {
        private readonly List<Type> types;
        private readonly List<Type> listTypes;
        private readonly JSONSerializationHelper jsonSerializationHelper = new JSONSerializationHelper();

        /// <param name="types">The candidate types of JSON objects, in order of preference.</param>
        /// <param name="listTypes">The candidate types of JSON arrays, in order of preference.</param>
        public JSONObjectConverter(List<Type> types, List<Type> listTypes)
        {
            this.types = types;
            this.listTypes = listTypes;
        }

        public override object? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            using JsonDocument document = JsonDocument.ParseValue(ref reader);
            JsonElement element = document.RootElement;
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    return ReadAsFirstFitting(element, types, options);
                case JsonValueKind.Array:
                    return ReadAsFirstFitting(element, listTypes, options);
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return element.GetBoolean();
                case JsonValueKind.Number:
                    return element.TryGetInt32(out int intValue) ? intValue
                        : element.TryGetInt64(out long longValue) ? longValue
                        : element.GetDouble();
                default:
                    return null;
            }
        }

        public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
        {
            JsonSerializer.Serialize(writer, value, value.GetType(), options);
        }

        private object ReadAsFirstFitting(JsonElement element, List<Type> candidateTypes, JsonSerializerOptions options)
        {
            foreach (Type type in candidateTypes.Where(type => Fits(element, type, options)))
            {
                try
                {
                    return element.Deserialize(type, options)!;
                }
                catch (Exception)
                {
                    // The keys fit but a value or the constructor does not: try the next candidate.
                }
            }

            return element.Clone();
        }

        /// <summary>
        /// An object fits a type when it carries every required key of the type and no key the type does not map;
        /// an array fits a list type when each element fits the element type. Other values are left to the
        /// deserializer.
        /// </summary>
        private bool Fits(JsonElement element, Type type, JsonSerializerOptions options)
        {
            JsonTypeInfo typeInfo = options.GetTypeInfo(type);
            if (element.ValueKind == JsonValueKind.Array && typeInfo.ElementType != null)
            {
                return element.EnumerateArray().All(item => Fits(item, typeInfo.ElementType, options));
            }

            if (element.ValueKind != JsonValueKind.Object || typeInfo.Kind != JsonTypeInfoKind.Object)
            {
                return true;
            }

            HashSet<string> keys = jsonSerializationHelper.GetJSONProperties(element);
            return jsonSerializationHelper.GetRequiredProperties(type, options).IsSubsetOf(keys)
                && keys.IsSubsetOf(typeInfo.Properties.Select(property => property.Name));
        }
    }
}
