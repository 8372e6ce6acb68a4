namespace Callavio.AI.States
{
    /// <summary>
    /// What an agent is doing; an agent with no state is Idle.
    /// </summary>
    public enum State
    {
        Idle,
        Moving,
        Attacking
    }
}
