// Stand-in for Expressive.Expression of the Expressive expression library (package ExpressiveParser, not served).
using System.Globalization;
using Expressive.Operators;

namespace Expressive;

/// <summary>
/// An expression given as text, parsed when it is evaluated so that operators registered after construction take part.
/// </summary>
public sealed class Expression
{
    private readonly string expression;
    private readonly Context context;

    /// <summary>
    /// Initializes a new instance of the <see cref="Expression"/> class.
    /// </summary>
    /// <param name="expression">The expression text, e.g. <c>(0.3)+(0.4)&lt;=1.2</c>.</param>
    /// <param name="options">The parsing options.</param>
    public Expression(string expression, ExpressiveOptions options)
    {
        this.expression = expression;
        context = new Context(options);
    }

    /// <summary>
    /// Registers a custom operator under its tags.
    /// </summary>
    /// <param name="op">The operator.</param>
    /// <param name="force">Whether to replace an operator already registered under one of the tags.</param>
    /// <exception cref="InvalidOperationException">A tag is already registered and <paramref name="force"/> is false.</exception>
    public void RegisterOperator(IOperator op, bool force)
    {
        context.RegisterOperator(op, force);
    }

    /// <summary>
    /// Parses and evaluates the expression on a thread-pool thread, then calls <paramref name="callback"/> with an error
    /// message (null on success) and the result converted to <typeparamref name="T"/> (the default value on failure).
    /// </summary>
    /// <typeparam name="T">The type of the result.</typeparam>
    /// <param name="callback">Receives the error message and the result.</param>
    public void EvaluateAsync<T>(Action<string?, T?> callback)
    {
        ArgumentNullException.ThrowIfNull(callback);
        ThreadPool.QueueUserWorkItem(_ =>
        {
            string? error = null;
            T? result = default;
            try
            {
                var value = Parser.Parse(expression, context).Evaluate(null);
                result = (T?)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception exception)
            {
                error = exception.Message;
            }

            callback(error, result);
        });
    }
}
