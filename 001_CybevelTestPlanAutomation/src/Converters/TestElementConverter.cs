/*
 * Deserializes a compact JSON array of small objects into a list of cables, reading token by token
 * with Utf8JsonReader. Each element's first property value is a one-letter tag. "c" starts a new
 * cable, "p" holds a prompt for the next fiber, "m" appends a fiber to the current cable, and "t"
 * appends an advanced specification to the last fiber read. Array order therefore matters. Fibers
 * that arrive before any cable get a cable named "Reference". Writing is not supported.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class TestElementConverter : JsonConverter<List<Cable>>
    {
        readonly JSONMeasurementToMeasurementTypeConverter jsonToMeasurementTypeConverter;

        public TestElementConverter()
        {
            jsonToMeasurementTypeConverter = new JSONMeasurementToMeasurementTypeConverter();
        }

        /// <summary>
        /// The loop stops at the first EndArray seen here. Nested arrays are consumed inside the
        /// helper readers, and each helper reads through its element's EndObject, so the next
        /// StartObject begins a new element.
        /// </summary>
        public override List<Cable> Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            var cables = new List<Cable>();
            Cable cable = null;
            Prompt prompt = null;
            Fiber fiber = null;

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.StartObject)
                {
                    reader.Read(); // Skip array index 0
                    reader.Read(); // Move to next item: propertyName, array start (for fibers), or array start (for advanced specifications)
                    string propName = reader.GetString();

                    switch (propName)
                    {
                        case "c":
                            // Cable indices are 1-based and follow array order, and the ad-hoc
                            // cable below counts toward them too.
                            cable = ReadCable(ref reader, cables.Count + 1);
                            cables.Add(cable);
                            continue;
                        case "p":
                            prompt = ReadPrompt(ref reader);
                            continue;
                        case "m":
                            // The pending prompt belongs only to the fiber directly after it.
                            // Later fibers get none unless another "p" element comes before them.
                            fiber = ReadFiber(ref reader, prompt);
                            prompt = null; // Clear prompt value

                            if (cable == null)
                            {
                                // Ad-hoc cable for older spec versions
                                cable = new Cable("Reference", cables.Count + 1);
                                cables.Add(cable);
                            }
                            cable.Fibers.Add(fiber);
                            continue;
                        case "t":
                            // The specification goes to whichever fiber was read last, so a "t"
                            // element must follow the "m" element it belongs to.
                            var advancedSpecification = ReadAdvancedSpecification(ref reader);
                            ((List<PassFailExpression>)fiber.AdvancedSpecifications).Add(advancedSpecification);
                            continue;
                        default:
                            // Any other tag stops deserialization with a JsonException.
                            throw new JsonException();
                    }
                }
                else if (reader.TokenType == JsonTokenType.EndArray)
                {
                    break;
                }
            }

            return cables;
        }

        /// <summary>
        /// The value of the last remaining property becomes the cable name, and reading continues
        /// through the object's EndObject. An object with no further properties yields null, which
        /// Read still adds to the list.
        /// </summary>
        Cable ReadCable(ref Utf8JsonReader reader, int cableIndex)
        {
            Cable cable = null;

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.PropertyName)
                {
                    reader.Read();
                    cable = new Cable(reader.GetString(), cableIndex);
                }
                else if (reader.TokenType == JsonTokenType.EndObject)
                {
                    break;
                }
            }

            return cable;
        }

        /// <summary>
        /// Follows the same pattern as ReadCable: the last remaining property value becomes the
        /// prompt text.
        /// </summary>
        Prompt ReadPrompt(ref Utf8JsonReader reader)
        {
            Prompt prompt = null;

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.PropertyName)
                {
                    reader.Read();
                    prompt = new Prompt(reader.GetString());
                }
                else if (reader.TokenType == JsonTokenType.EndObject)
                {
                    break;
                }
            }

            return prompt;
        }

        /// <summary>
        /// Collects the "f", "m", "w" and "e" properties in any order. Any that are absent stay at
        /// their defaults: an empty name and null collections.
        /// </summary>
        Fiber ReadFiber(ref Utf8JsonReader reader, Prompt prompt)
        {
            string name = string.Empty;
            List<EMeasurementType> measurementTypes = null;
            List<int> wavelengths = null;
            Dictionary<EMeasurementType, double> evaluations = null;

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.PropertyName)
                {
                    switch (reader.GetString())
                    {
                        case "f":
                            reader.Read();
                            name = reader.GetString();
                            break;
                        case "m":
                            measurementTypes = ReadMeasurements(ref reader);
                            break;
                        case "w":
                            wavelengths = ReadWavelengths(ref reader);
                            break;
                        case "e":
                            evaluations = ReadEvaluations(ref reader);
                            break;
                    }
                }
                else if (reader.TokenType == JsonTokenType.EndObject)
                {
                    break;
                }
            }

            // Advanced specifications are not read here; "t" elements that follow add them to this
            // fiber.
            return new Fiber(name, measurementTypes, wavelengths, evaluations, prompt, null);
        }

        /// <summary>
        /// Depth starts at 0 and rises for each nested object, so the loop ends at the EndObject
        /// that closes this element. An "e" property at any depth sets the expression, the last one
        /// wins, and with none the expression stays empty.
        /// </summary>
        PassFailExpression ReadAdvancedSpecification(ref Utf8JsonReader reader)
        {
            var objectDepth = 0;
            string eval = string.Empty;

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.PropertyName)
                {
                    var propName = reader.GetString();
                    if (propName == "e")
                    {
                        reader.Read();
                        eval = reader.GetString();
                    }
                }
                else if (reader.TokenType == JsonTokenType.StartObject)
                {
                    ++objectDepth;
                }
                else if (reader.TokenType == JsonTokenType.EndObject)
                {
                    --objectDepth;

                    if (objectDepth < 0)
                    {
                        break;
                    }
                }
            }

            return new PassFailExpression(eval);
        }

        /// <summary>
        /// Reads string entries up to the array's EndArray and maps each one through the
        /// measurement-type converter. The opening StartArray and any non-string tokens are
        /// skipped.
        /// </summary>
        List<EMeasurementType> ReadMeasurements(ref Utf8JsonReader reader)
        {
            var measurementTypes = new List<EMeasurementType>();

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.String)
                {
                    measurementTypes.Add(jsonToMeasurementTypeConverter.Convert(reader.GetString()));
                }
                else if (reader.TokenType == JsonTokenType.EndArray)
                {
                    break;
                }
            }

            return measurementTypes;
        }

        /// <summary>
        /// Works like ReadMeasurements but for numbers. GetInt32 throws for values that do not fit
        /// a 32-bit integer.
        /// </summary>
        List<int> ReadWavelengths(ref Utf8JsonReader reader)
        {
            var wavelengths = new List<int>();

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.Number)
                {
                    wavelengths.Add(reader.GetInt32());
                }
                else if (reader.TokenType == JsonTokenType.EndArray)
                {
                    break;
                }
            }

            return wavelengths;
        }

        /// <summary>
        /// Maps each property name through the measurement-type converter to its double value. A
        /// repeated measurement type makes Dictionary.Add throw.
        /// </summary>
        Dictionary<EMeasurementType, double> ReadEvaluations(ref Utf8JsonReader reader)
        {
            var evaluations = new Dictionary<EMeasurementType, double>();

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.PropertyName)
                {
                    var measurementName = reader.GetString();
                    reader.Read();
                    var value = reader.GetDouble();
                    evaluations.Add(jsonToMeasurementTypeConverter.Convert(measurementName), value);
                }
                else if (reader.TokenType == JsonTokenType.EndObject)
                {
                    break;
                }
            }

            return evaluations;
        }
        
        /// <summary>
        /// The converter is read-only, so serializing a cable list with it always fails.
        /// </summary>
        public override void Write(Utf8JsonWriter writer, List<Cable> value, JsonSerializerOptions options)
        {
            throw new System.NotSupportedException();
        }
    }
}
