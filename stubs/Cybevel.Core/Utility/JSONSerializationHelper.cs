// Stand-in for Cybevel.Core.Utility.JSONSerializationHelper of the maker's core library.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.Core.Utility
{
    /// <summary>
    /// System.Text.Json helpers for choosing the concrete type of a JSON object from the keys it carries.
    /// </summary>
    public class JSONSerializationHelper
    {
        /// <summary>
        /// The property names present in a JSON object.
        /// </summary>
        public HashSet<string> GetJSONProperties(JsonElement element)
        {
            return element.EnumerateObject().Select(property => property.Name).ToHashSet();
        }

        /// <summary>
        /// The JSON names (as <paramref name="options"/> write them) of the properties of <paramref name="type"/>
        /// marked <see cref="Attributes.JsonRequiredAttribute"/>.
        /// </summary>
        public HashSet<string> GetRequiredProperties(Type type, JsonSerializerOptions options)
        {
            return type.GetProperties()
                .Where(property => property.IsDefined(typeof(Attributes.JsonRequiredAttribute), true))
                .Select(property => property.GetCustomAttribute<JsonPropertyNameAttribute>()?.Name
                    ?? options.PropertyNamingPolicy?.ConvertName(property.Name)
                    ?? property.Name)
                .ToHashSet();
        }

        /// <summary>
        /// A copy of <paramref name="options"/> without <paramref name="converter"/>, so that a converter can hand
        /// its own type back to the serializer without being called again.
        /// </summary>
        public JsonSerializerOptions CreateSerializerOptionsWithoutConverter(JsonSerializerOptions options, JsonConverter converter)
        {
            var optionsWithoutConverter = new JsonSerializerOptions(options);
            optionsWithoutConverter.Converters.Remove(converter);
            return optionsWithoutConverter;
        }
    }
}
