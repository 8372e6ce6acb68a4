namespace Callavio.Console
{
    /// <summary>
    /// A console command; it receives the typed line split on spaces, its own name first.
    /// </summary>
    public delegate void ExecuteCommandFromString(string[] commands);
}
