// Stand-in for Cybevel.Core.Proxy.CallArgumentsRecord of the maker's core library.
using Castle.DynamicProxy;
using Cybevel.Core.Converters;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.Core.Proxy
{
    /// <summary>
    /// The arguments of one recorded call: which proxied object (<see cref="Id"/>), which method, which values.
    /// A cancellation token is no data and is recorded as null.
    /// </summary>
    public class CallArgumentsRecord
    {
        /// <summary>
        /// How recorded values are written to JSON when they are compared, or turned into the type a call needs.
        /// </summary>
        internal static readonly JsonSerializerOptions ValueOptions = new JsonSerializerOptions
        {
            Converters = { new JSONDoubleConverter(), new JsonStringEnumConverter() }
        };

        [JsonConstructor]
        internal CallArgumentsRecord(string id, string methodName, IReadOnlyList<object?> arguments)
        {
            Id = id;
            MethodName = methodName;
            Arguments = arguments;
        }

        internal CallArgumentsRecord(string id, IInvocation invocation)
            : this(id, invocation.Method.Name, RecordArguments(invocation))
        {
        }

        public string Id { get; }

        public string MethodName { get; }

        /// <summary>
        /// The argument values, in parameter order; for a synchronous call, as they were when it returned (so
        /// <c>out</c> parameters hold their results).
        /// </summary>
        public IReadOnlyList<object?> Arguments { get; internal set; }

        internal static List<object?> RecordArguments(IInvocation invocation)
        {
            return invocation.Arguments.Select(argument => argument is CancellationToken ? null : argument).ToList();
        }

        internal bool IsCallOf(string id, IInvocation invocation)
        {
            return Id == id && MethodName == invocation.Method.Name;
        }

        /// <summary>
        /// Whether <paramref name="invocation"/> is a call of this record's object and method with the recorded
        /// arguments, compared as JSON.
        /// </summary>
        internal bool HasArgumentsOf(string id, IInvocation invocation)
        {
            return IsCallOf(id, invocation) && JsonElement.DeepEquals(
                JsonSerializer.SerializeToElement(Arguments, ValueOptions),
                JsonSerializer.SerializeToElement(RecordArguments(invocation), ValueOptions));
        }
    }
}
