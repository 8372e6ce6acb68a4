namespace Callavio
{
    /// <summary>
    /// Strings the engine builds its names from.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Appended to the player's name to name the AI manager.
        /// </summary>
        internal const string AIManager = " AI Manager";
    }
}
