namespace Callavio.Engine.GameStates
{
    /// <summary>
    /// The state the game starts in.
    /// </summary>
    public class MenuGameState : GameState
    {
    }
}
