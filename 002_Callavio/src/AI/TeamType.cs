namespace Callavio.AI
{
    /// <summary>
    /// Which side a squad fights on.
    /// </summary>
    public enum TeamType
    {
        Neutral,
        Friendly,
        Hostile
    }
}
