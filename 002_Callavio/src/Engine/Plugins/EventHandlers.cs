namespace Callavio.Engine.Plugins
{
    /// <summary>
    /// Called when a registered key goes down, stays pressed or comes up.
    /// </summary>
    public delegate void KeyEventHandler();

    /// <summary>
    /// Called when the mouse moves off the centre of the window, or rests on it.
    /// </summary>
    public delegate void MouseEventHandler();
}
