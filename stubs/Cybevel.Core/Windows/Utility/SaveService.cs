// Stand-in for Cybevel.Core.Utility.SaveService of the maker's core library.
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Cybevel.Core.Utility
{
    /// <summary>
    /// Saves each settings object as an indented JSON file <c>&lt;tag&gt;.json</c> in
    /// <c>&lt;scope folder&gt;\Cybevel\&lt;application name&gt;</c>; the scope folder is the common application data
    /// folder for <see cref="EScope.Application"/> and the local application data folder for <see cref="EScope.Device"/>.
    /// A class marked <see cref="DataContractAttribute"/> is written with its <see cref="DataMemberAttribute"/> properties
    /// only; a <see cref="CultureInfo"/> is written as its name. Writing is done before <see cref="Save{T}"/> returns.
    /// </summary>
    public class SaveService : ISaveService
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            WriteIndented = true,
            Converters = { new CultureInfoConverter() },
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { KeepDataMembersOnly } },
        };

        private readonly string applicationName;
        private readonly object sync = new object();

        /// <param name="applicationName">The name of the application's folder.</param>
        public SaveService(string applicationName)
        {
            this.applicationName = applicationName;
        }

        public bool Exists(string tag, EScope scope)
        {
            return File.Exists(GetPath(tag, scope));
        }

        public T Load<T>(string tag, EScope scope)
        {
            lock (sync)
            {
                return JsonSerializer.Deserialize<T>(File.ReadAllText(GetPath(tag, scope)), Options)!;
            }
        }

        public Task Save<T>(T value, string tag, EScope scope)
        {
            string path = GetPath(tag, scope);
            lock (sync)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                File.WriteAllText(path, JsonSerializer.Serialize(value, Options));
            }

            return Task.CompletedTask;
        }

        private static void KeepDataMembersOnly(JsonTypeInfo typeInfo)
        {
            if (typeInfo.Kind != JsonTypeInfoKind.Object || !typeInfo.Type.IsDefined(typeof(DataContractAttribute), false))
            {
                return;
            }

            for (int i = typeInfo.Properties.Count - 1; i >= 0; i--)
            {
                if (typeInfo.Properties[i].AttributeProvider?.IsDefined(typeof(DataMemberAttribute), true) != true)
                {
                    typeInfo.Properties.RemoveAt(i);
                }
            }
        }

        private string GetPath(string tag, EScope scope)
        {
            System.Environment.SpecialFolder folder = scope == EScope.Application
                ? System.Environment.SpecialFolder.CommonApplicationData
                : System.Environment.SpecialFolder.LocalApplicationData;
            return Path.Combine(System.Environment.GetFolderPath(folder), "Cybevel", applicationName, tag + ".json");
        }

        /// <summary>
        /// A culture as its name ("en-CA").
        /// </summary>
        private sealed class CultureInfoConverter : JsonConverter<CultureInfo>
        {
            public override CultureInfo Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                return new CultureInfo(reader.GetString()!);
            }

            public override void Write(Utf8JsonWriter writer, CultureInfo value, JsonSerializerOptions options)
            {
                writer.WriteStringValue(value.Name);
            }
        }
    }
}
