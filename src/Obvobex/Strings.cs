/*
 * Some constants are sentence pieces, not whole messages. ObjectParameterOverload opens a quote
 * that OverloadRegistered closes, and the pieces starting with a comma read as the rest of a
 * sentence after a name.
 */
namespace Obvobex
{
    /// <summary>
    /// Texts that the Manager writes to the log.
    /// </summary>
    internal static class Strings
    {
        public const string MethodNotRegistered = "Obvobex: method not registered as named: ";
        public const string NoParameterOverloadRegistered = ", so its overload without parameters is registered.";
        public const string ObjectParameterOverload = ", so its overload with the object parameter '";
        public const string OverloadRegistered = "' is registered.";
        public const string Separator = "----------------------------------------";
        public const string TotalEvents = "Obvobex: total events: ";
    }
}
