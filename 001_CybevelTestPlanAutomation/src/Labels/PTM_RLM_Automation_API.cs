/*
 * JSON shapes for label results. ResultsLabels holds up to three labels (print, export and second
 * export), each given as a URL, binary data or both. ResultsLabelsMessage wraps these under a
 * "message" property.
 */
using Cybevel.Core.Localization;
using Cybevel.TestPlanAutomation.Converters;
using Cybevel.TestPlanAutomation.Labels;
using System.Collections.Generic;
using System.Text.Json;

namespace Cybevel.TestPlanAutomation.Labels
{
    public class ResultsLabels
    {
        // Label content
        [System.Text.Json.Serialization.JsonPropertyName("url")]
        public string PrintLabelURL { get; set; } = null;
        /// <summary>
        /// The binary fields are read and written through JSONByteListConverter as
        /// List&lt;byte&gt;; every property defaults to null, so an absent JSON key leaves its
        /// property null.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("binary")]
        [System.Text.Json.Serialization.JsonConverter(typeof(Converters.JSONByteListConverter))]
        public List<byte> PrintLabelData { get; set; } = null;
        [System.Text.Json.Serialization.JsonPropertyName("exportedUrl")]
        public string ExportLabelURL { get; set; } = null;
        [System.Text.Json.Serialization.JsonPropertyName("exportedBinary")]
        [System.Text.Json.Serialization.JsonConverter(typeof(Converters.JSONByteListConverter))]
        public List<byte> ExportLabelData { get; set; } = null;
        [System.Text.Json.Serialization.JsonPropertyName("secondExportedUrl")]
        public string SecondExportLabelURL { get; set; } = null;
        [System.Text.Json.Serialization.JsonPropertyName("secondExportedBinary")]
        [System.Text.Json.Serialization.JsonConverter(typeof(Converters.JSONByteListConverter))]
        public List<byte> SecondExportLabelData { get; set; } = null;
    }

    // Message that contains label result
    internal class ResultsLabelsMessage
    {
        /// <summary>
        /// An absent "message" key leaves ResultsLabels null, so readers must check it before use.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("message")]
        public ResultsLabels ResultsLabels { get; set; } = null;
    }
}
