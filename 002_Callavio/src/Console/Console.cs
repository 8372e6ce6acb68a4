namespace Callavio.Console
{
    using System;
    using System.Diagnostics;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using Callavio.Engine;

    public class Console : DrawableGameComponent
    {
        #region Constructors

        public Console()
            : this(GameManager.Game)
        {
        }

        public Console(Game game)
            : base(game)
        {
            // The maximum draw order draws the console after every other component. It starts
            // hidden and registers itself with the game.
            this.DrawOrder = int.MaxValue;
            this.Visible = false;
            game.Components.Add(this);
        }

        #endregion Constructors

        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            // Models are hidden while the console is visible and shown again when it is hidden.
            GraphicsHelper.DrawModels = !this.Visible;
            base.OnVisibleChanged(sender, args);
        }

        public override void Draw(GameTime gameTime)
        {
            if (StandardConsole.Transcript.Count <= 0 && StandardConsole.InputLine.Length == 0)
            {
                return;
            }

            // Display as many lines of the transcript as there is room.
            // How many lines can we fit?
            int maxLines 
                = GraphicsHelper.GraphicsDevice.Viewport.Height / GraphicsHelper.DefaultFont.LineSpacing;
            // Can we fit the entire transcript on the screen? 
            int linesPerScreen;
            if (StandardConsole.Transcript.Count < maxLines) 
            {
                linesPerScreen = StandardConsole.Transcript.Count;
            } 
            else 
                {
                    // When the transcript fills the screen, one line is held back for the input
                    // line.
                    linesPerScreen = maxLines - 1;
                }
            // After that, save room for the input line at the bottom.

            // Scroll through the buffer and print all lines we can.
            // Start at the appropriate y coordinate.

            // Where should we start drawing.
            float heightCounter = 0;
            int startIndex = linesPerScreen;
            while (startIndex > 0)
            {
                // This draws the last linesPerScreen entries from oldest to newest, with the
                // newest entry last.
                string transcriptLine
                    = StandardConsole.Transcript[
                        StandardConsole.Transcript.Count - startIndex];
                GraphicsHelper.DrawText(transcriptLine, 
                    new Vector2(10, heightCounter), Color.White);
                heightCounter += GraphicsHelper.DefaultFont.LineSpacing;
                startIndex--;
            }

            string inputLine = StandardConsole.InputLine.ToString();
            Vector2 measure = GraphicsHelper.DefaultFont.MeasureString(inputLine);
            Vector2 offset;
            // An input line wider than the viewport is aligned to the right edge so its end stays
            // visible. Its x position can go negative.
            if (measure.X > GraphicsHelper.GraphicsDevice.Viewport.Width - 10)
            {
                // X coordinate needs to be changed.
                offset = new Vector2(
                    GraphicsHelper.GraphicsDevice.Viewport.Width - measure.X, heightCounter); 
            }
            else
            {
                offset = new Vector2(10, heightCounter);
            }

            GraphicsHelper.DrawText(inputLine, offset, Color.White);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Added as a trace listener, this sends Trace output to the console transcript.
        /// </summary>
        public class ConsoleTraceListener : TraceListener
        {
            public override void Write(string message)
            {
                StandardConsole.Write(message);
            }

            public override void WriteLine(string message)
            {
                StandardConsole.WriteLine(message);
            }
        }
    }
}
