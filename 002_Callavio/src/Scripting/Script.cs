namespace Callavio.Scripting
{
    /// <summary>
    /// A script an agent can carry.
    /// </summary>
    public class Script
    {
    }
}
