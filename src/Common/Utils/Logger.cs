/*
 * Sends diagnostic messages to the System.Diagnostics.Debug listeners, either every time or only
 * when a condition holds.
 */
namespace VaultExplorer.Common.Utils
{
    /// <summary>
    /// Writes diagnostics to the debug output.
    /// </summary>
    public static class Logger
    {
        public static void Debug(object message)
        {
            System.Diagnostics.Debug.WriteLine(message);
        }

        public static void DebugIf(bool condition, string message)
        {
            // Nothing is written when the condition is false.
            System.Diagnostics.Debug.WriteLineIf(condition, message);
        }
    }
}
