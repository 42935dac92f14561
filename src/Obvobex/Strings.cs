namespace Obvobex
{
    /// <summary>
    /// Texts that the Manager writes to the log.
    /// </summary>
    internal static class Strings
    {
        public const string ACC3 = "Obvobex: method not registered as named: ";
        public const string ACC2 = ", so its overload without parameters is registered.";
        public const string Acc1 = ", so its overload with the object parameter '";
        public const string ACC = "' is registered.";
        public const string ACC4 = "----------------------------------------";
        public const string ACC5 = "Obvobex: total events: ";
    }
}
