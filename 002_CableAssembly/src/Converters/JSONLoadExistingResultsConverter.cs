using System.Text.Json;
using System.Text.Json.Serialization;

namespace CableAssembly.Converters;

/// <summary>
/// Converter to convert from Json string into nullable boolean.
/// </summary>
internal class JSONLoadExistingResultsConverter : JsonConverter<bool?>
{
    /// <summary>
    /// Converts JSON to boolean.
    /// </summary>
    /// <param name="reader">Reader for current session</param>
    /// <param name="typeToConvert">Type to convert into</param>
    /// <param name="options">Options for current session</param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public override bool? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Expects a JSON string token; anything other than the three known words, including null,
        // throws.
        string? currentValue = reader.GetString();
        // Example: "yes" gives true, "no" gives false, and "default" gives null so the caller can
        // fall back to its own default. Matching is case-sensitive.
        return currentValue switch
        {
            "yes" => true,
            "no" => false,
            "default" => null,
            _ => throw new ArgumentException("Unsupported export results mode."),
        };
    }
    /// <summary>
    /// For writing back from SystemConfiguration to appsettings - not implemented
    /// </summary>
    /// <param name="writer">Writer for current session</param>
    /// <param name="value">Value to write</param>
    /// <param name="options">Options for current session</param>
    /// <exception cref="NotImplementedException"></exception>
    public override void Write(Utf8JsonWriter writer, bool? value, JsonSerializerOptions options)
    {
        // Serialising this property throws; the converter supports reading only.
        throw new NotImplementedException();
    }
}
