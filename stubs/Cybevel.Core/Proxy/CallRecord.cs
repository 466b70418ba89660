// Stand-in for Cybevel.Core.Proxy.CallRecord of the maker's core library.
using Castle.DynamicProxy;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.Core.Proxy
{
    /// <summary>
    /// One recorded call with its outcome: the value it returned (for an asynchronous call, the value of its
    /// task), or the exception it threw, which playback throws again.
    /// </summary>
    public class CallRecord : CallArgumentsRecord
    {
        [JsonConstructor]
        internal CallRecord(string id, string methodName, IReadOnlyList<object?> arguments)
            : base(id, methodName, arguments)
        {
        }

        internal CallRecord(string id, IInvocation invocation)
            : base(id, invocation)
        {
        }

        /// <summary>
        /// Written after the arguments (order 1), as are the exception members.
        /// </summary>
        [JsonInclude, JsonPropertyOrder(1)]
        internal object? Result { get; set; }

        /// <summary>
        /// The type of the exception the call threw, as "Namespace.Name, Assembly"; null when it returned.
        /// </summary>
        [JsonInclude, JsonPropertyOrder(1), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        internal string? ExceptionType { get; set; }

        [JsonInclude, JsonPropertyOrder(1), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        internal string? ExceptionMessage { get; set; }

        /// <summary>
        /// Turns a recorded value into <paramref name="type"/>: kept when it already is one, otherwise written to
        /// JSON and read back as that type (a value loaded from a trace may be a JsonElement, a number of another
        /// type, an enum name, or "NaN"). Null gives the default of the type.
        /// </summary>
        internal static object? ToType(object? value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
            }

            JsonElement element = value is JsonElement jsonElement ? jsonElement : JsonSerializer.SerializeToElement(value, ValueOptions);
            return element.Deserialize(type, ValueOptions);
        }

        internal void SetException(Exception exception)
        {
            ExceptionType = $"{exception.GetType().FullName}, {exception.GetType().Assembly.GetName().Name}";
            ExceptionMessage = exception.Message;
        }

        /// <summary>
        /// Answers a call from this record: sets its <c>out</c> and <c>ref</c> arguments, then throws the recorded
        /// exception or returns the recorded value as <paramref name="returnType"/> (null for void).
        /// </summary>
        internal object? Replay(IInvocation invocation, Type returnType)
        {
            System.Reflection.ParameterInfo[] parameters = invocation.Method.GetParameters();
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].ParameterType.IsByRef)
                {
                    invocation.SetArgumentValue(i, ToType(Arguments[i], parameters[i].ParameterType.GetElementType()!));
                }
            }

            if (ExceptionType != null)
            {
                throw CreateException();
            }

            return returnType == typeof(void) ? null : ToType(Result, returnType);
        }

        /// <summary>
        /// The recorded exception, of its own type when that type can be found and built from a message.
        /// </summary>
        private Exception CreateException()
        {
            Type? type = Type.GetType(ExceptionType!);
            if (type != null && typeof(Exception).IsAssignableFrom(type) && type.GetConstructor([typeof(string)]) != null)
            {
                return (Exception)Activator.CreateInstance(type, ExceptionMessage)!;
            }

            return new Exception($"{ExceptionType}: {ExceptionMessage}");
        }
    }
}
