/*
 * Each test drives the single shared game from TheGame by feeding keys and mouse moves through
 * InputFeed and running frames one at a time, then checks the camera, console, settings, pause
 * state or the pixels of the last drawn frame. Because the game, its camera and its settings are
 * shared, tests that change them put them back in finally blocks, and KeepingTheCamera does this
 * for the camera and the input. Reading TheGame.Instance comes first in each test, since that
 * starts the game and ends its Run loop before any frame is driven by hand. HasLitPixels reads the
 * back buffer, so it reflects only the most recent Draw.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Callavio.AI;
using Callavio.Console;
using Callavio.Engine;
using UserSettings = Callavio.Properties.Settings;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using The_Trench;
using Xunit;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using PlayerCharacter = Callavio.Player.Player;

namespace Callavio.Tests
{
    public class TrenchTests
    {
        [Fact]
        public void StartLoadsTheNpcAndTheFontAndTheTitleShowsThePlayerAndAFrameDrawsTheFpsTheHudAndTheBloom()
        {
            // Reading Instance starts the game on first use, and Run has already ended by then, so
            // the title checked is the one recorded during the running frames.
            TestTrench trench = TheGame.Instance;

            // Single fails if no agent, or more than one, has this name.
            Agent npc = Assert.Single(GameManager.AIManager.Agents, a => a.Name == "Supr-Neva");
            Assert.NotEmpty(npc.Model.Meshes);
            Assert.NotNull(GraphicsHelper.DefaultFont);
            Assert.StartsWith("FPS: ", trench.TitleWhileRunning);
            Assert.Contains(" Position: ", trench.TitleWhileRunning);

            // A frame draws the FPS counter and the HUD, and the bloom pass lights the dark
            // pixels beside bright text drawn before it.
            BrightText text = new BrightText(trench);
            // The component is added for one frame only; the finally removes it so later frames
            // and tests never draw the text.
            trench.Components.Add(text);
            try
            {
                // A zero-length frame still runs Update and Draw once, leaving a fresh back buffer
                // to read.
                trench.Frame(0);
            }
            finally
            {
                trench.Components.Remove(text);
            }
            Viewport viewport = GraphicsHelper.GraphicsDevice.Viewport;
            int line = GraphicsHelper.DefaultFont.LineSpacing;
            // A strip 100 pixels in from the right edge and 10 from the top, where the FPS counter
            // is expected.
            Assert.True(HasLitPixels(viewport.Width - 100, 10, 90, line, 150));
            // A 300-pixel strip one text line tall, 10 pixels above the bottom edge, where the HUD
            // is expected.
            Assert.True(HasLitPixels(10, viewport.Height - line - 10, 300, line, 150));
            // The text starts at x 100, so x 88 to 97 is dark background beside it, and with a
            // threshold of 0 any red at all there counts as glow from the bloom.
            Assert.True(HasLitPixels(88, 100, 10, line, 0));
        }

        private class BrightText : DrawableGameComponent
        {
            public BrightText(Game game)
                : base(game)
            {
                // A lower DrawOrder draws earlier, so the text is in the frame before the bloom
                // pass runs.
                DrawOrder = -1;
            }

            public override void Draw(GameTime gameTime)
            {
                GraphicsHelper.DrawText("Bloom", new Vector2(100, 100), Color.White);
            }
        }

        [Fact]
        public void TheHudIsNotDrawnWhileTheConsoleShows()
        {
            TestTrench trench = TheGame.Instance;
            Viewport viewport = GraphicsHelper.GraphicsDevice.Viewport;
            int line = GraphicsHelper.DefaultFont.LineSpacing;
            // The lower part of the HUD's row, below the console's last transcript line.
            Func<bool> hudRowLit = () => HasLitPixels(10, viewport.Height - line, 300, line - 10, 150);
            // Type presses and releases over two frames, so the console is open here, and the Type
            // in the finally closes it before the last check.
            trench.Type(Keys.OemTilde);
            try
            {
                // The tilde that opens the console does not end up in the input line.
                Assert.Equal("", StandardConsole.InputLine.ToString());
                Assert.False(hudRowLit());
            }
            finally
            {
                trench.Type(Keys.OemTilde);
            }
            Assert.True(hudRowLit());
        }

        [Fact]
        public void EscapeEndsTheGame()
        {
            // FramesRun is 5 when Escape is pressed, so at least 6 means a frame ran after the
            // press, and the fallback Exit happens only past 300.
            Assert.InRange(TheGame.Instance.FramesRun, 6, 300);
        }

        [Fact]
        public void F1OpensTheSettingsPageAndPausesAndWritesKeysXmlAndClosingSavesAndResumes()
        {
            TestTrench trench = TheGame.Instance;
            bool vsync = UserSettings.Default.VSync;
            Vector3 start = GraphicsHelper.ActiveCamera.Position;
            // Deleting first means the Load below can only pass if F1 wrote the file anew.
            File.Delete("keys.xml");
            trench.Type(Keys.F1);
            // Single fails unless exactly one settings page is open.
            Form page = Application.OpenForms.OfType<SettingsPage>().Single();
            try
            {
                Assert.True(GameManager.Paused);
                var mappings = XDocument.Load("keys.xml").Root.Elements()
                    .Select(m => (string)m.Element("Key") + " " + (string)m.Element("Command"));
                Assert.Contains("OemTilde ToggleConsole", mappings);
                Assert.Contains("F1 SaveKeyMappings", mappings);
                // Paused, no component updates.
                Hold(0.1, Keys.W);
                Assert.Equal(start, GraphicsHelper.ActiveCamera.Position);
                // The setting is flipped so the check after closing can tell whether the page
                // saved it.
                UserSettings.Default.VSync = !vsync;
            }
            finally
            {
                page.Close();
                // DoEvents lets the form process its closing before the pause state is read.
                Application.DoEvents();
            }
            // The state is read before it is forced off, so a failing assert still leaves the game
            // unpaused for later tests.
            bool paused = GameManager.Paused;
            GameManager.Paused = false;
            try
            {
                Assert.False(paused, "closing the page resumes the game");
                // Reload reads the stored value, so the check proves closing saved it rather than
                // only holding it in memory.
                UserSettings.Default.Reload();
                Assert.Equal(!vsync, UserSettings.Default.VSync);
            }
            finally
            {
                UserSettings.Default.VSync = vsync;
                UserSettings.Default.Save();
            }
        }

        [Fact]
        public void TurningWithTheMouseThenHoldingWMovesAlongTheNewView()
        {
            KeepingTheCamera(() =>
            {
                // Forward is (0, 0, -1).
                PlaceCamera(new Vector3(1, 2, 3), Vector3.Forward);
                TurnRightWithTheMouse();
                // x 700 of 800 is 0.75 right of centre: 120 ms * 0.75 = 90 degrees to the right
                AssertNear(Vector3.Right, GraphicsHelper.ActiveCamera.TargetDirection);
                // (1, 0, 0) * 30 * 0.1
                AssertMoves(Keys.W, new Vector3(3, 0, 0));
            });
        }

        [Fact]
        public void SADQAndEMoveBackLeftRightUpAndDown()
        {
            KeepingTheCamera(() =>
            {
                PlaceCamera(Vector3.Zero, Vector3.Forward);
                // After the turn from Forward the view is (1, 0, 0).
                TurnRightWithTheMouse();
                // Looking along (1, 0, 0), right is (0, 0, 1); each key moves 30 * 0.1 = 3.
                AssertMoves(Keys.S, new Vector3(-3, 0, 0));
                AssertMoves(Keys.A, new Vector3(0, 0, -3));
                AssertMoves(Keys.D, new Vector3(0, 0, 3));
                // Q and E move along world Y, independent of the view.
                AssertMoves(Keys.Q, new Vector3(0, 3, 0));
                AssertMoves(Keys.E, new Vector3(0, -3, 0));
            });
        }

        [Fact]
        public void LeftShiftDoublesAndZZoomsInWithATenthOfTheSpeedUntilReleased()
        {
            TestTrench trench = TheGame.Instance;
            Camera camera = GraphicsHelper.ActiveCamera;
            KeepingTheCamera(() =>
            {
                // Shift doubles the speed, so Q gives 60 * 0.1 = 6.
                AssertMoves(Keys.Q, new Vector3(0, 6, 0), Keys.LeftShift);
                InputFeed.Press(Keys.Z);
                // A zero-length frame applies the zoom without moving the camera.
                trench.Frame(0);
                // M22 = 1 / tan(fieldOfView / 2)
                Assert.Equal(1 / Math.Tan(MathHelper.ToRadians(2.5f)), camera.Projection.M22, 3);
                // Zoomed, the speed is 3, so Q gives 3 * 0.1 = 0.3.
                AssertMoves(Keys.Q, new Vector3(0, 0.3f, 0));
                InputFeed.Release(Keys.Z);
                trench.Frame(0);
                // Released, the field of view is 45 degrees again, so half of it is 22.5.
                Assert.Equal(1 / Math.Tan(MathHelper.ToRadians(22.5f)), camera.Projection.M22, 3);
                Assert.Equal(new Vector3(30), GameManager.PlayerManager.Player.MovementSpeed);
            });
        }

        [Fact]
        public void WithExternalForcesGravityPullsTheCameraDown()
        {
            // The velocity from forces is a private static that keeps growing, so it is zeroed.
            FieldInfo forced = typeof(PlayerCharacter).GetField("forcedVelocity", BindingFlags.NonPublic | BindingFlags.Static);
            KeepingTheCamera(() =>
            {
                bool forces = PlayerCharacter.ExternalForcesEnabled;
                try
                {
                    // Zeroed before forces are enabled, so the only velocity is what this one
                    // frame adds.
                    forced.SetValue(null, Vector3.Zero);
                    PlayerCharacter.ExternalForcesEnabled = true;
                    float y = GraphicsHelper.ActiveCamera.Position.Y;
                    TheGame.Instance.Frame(0.1);
                    // velocity -9.8 * 0.1 = -0.98, times 0.1 s
                    Assert.Equal(y - 0.098f, GraphicsHelper.ActiveCamera.Position.Y, 4);
                }
                finally
                {
                    PlayerCharacter.ExternalForcesEnabled = forces;
                    // Zeroed again so velocity built up here does not carry into later tests.
                    forced.SetValue(null, Vector3.Zero);
                }
            });
        }

        [Fact]
        public void MovingTheMouseALittleDownStopsShortOfLookingStraightDown()
        {
            KeepingTheCamera(() =>
            {
                // 0.1 degrees from straight down, past the 0.99999 limit, so looking further down is blocked.
                PlaceCamera(Vector3.Zero, new Vector3(0, -0.9999985f, -0.0017453f));
                // 30 pixels below the centre at 300 asks the camera to turn further down.
                InputFeed.MoveMouse(400, 330);
                TheGame.Instance.Frame(0.1);
                // The direction is unchanged, showing the downward turn was blocked.
                AssertNear(new Vector3(0, -0.9999985f, -0.0017453f), GraphicsHelper.ActiveCamera.TargetDirection);
            });
        }

        [Fact]
        public void TildeOpensTheConsoleWhichTakesTheKeysRunsTheLineAndDrawsTheTranscript()
        {
            TestTrench trench = TheGame.Instance;
            Camera camera = GraphicsHelper.ActiveCamera;
            // Centring first keeps a leftover mouse offset from turning the camera during the
            // typing frames.
            CentreMouse();
            Vector3 start = camera.Position;
            trench.Type(Keys.OemTilde);
            try
            {
                Assert.True(StandardConsole.DefaultConsole.Visible);
                Assert.False(GraphicsHelper.DrawModels);
                // With the console open these keys go to its input line as "wq1 2", and W and Q
                // must not move the camera, as checked below.
                trench.Type(Keys.W, Keys.Q, Keys.D1, Keys.Space, Keys.D2);
                // Held for three frames, Backspace removes one character.
                InputFeed.Press(Keys.Back);
                trench.Frame(0.01);
                trench.Frame(0.01);
                trench.Frame(0.01);
                InputFeed.Release(Keys.Back);
                Assert.Equal(start, camera.Position);
                // Backspace removed the "2" from "wq1 2".
                Assert.Equal("wq1 ", StandardConsole.InputLine.ToString());
                int count = StandardConsole.Transcript.Count;
                trench.Type(Keys.Enter);
                // Enter adds the echoed line and then the error for the unknown command.
                Assert.Equal(new[] { "wq1 ", "wq1: Invalid command." + Environment.NewLine }, StandardConsole.Transcript.Skip(count));
                Assert.Equal("", StandardConsole.InputLine.ToString());
                // The transcript is drawn as bright text at the top left while the console shows.
                Assert.True(HasLitPixels(0, 0, 300, 60, 150));
            }
            finally
            {
                // Only closes if still open, because Type on tilde toggles the console.
                if (StandardConsole.DefaultConsole.Visible)
                {
                    trench.Type(Keys.OemTilde);
                }
            }
            Assert.True(GraphicsHelper.DrawModels);
            // With the console closed the top left is dark again.
            Assert.False(HasLitPixels(0, 0, 300, 60, 150));
        }

        [Fact]
        public void TraceOutputAppearsInTheConsoleTranscript()
        {
            Assert.NotNull(TheGame.Instance);
            System.Diagnostics.Trace.WriteLine("Traced for the console.");
            // The trace line is added to the transcript as its newest entry.
            Assert.Equal("Traced for the console." + Environment.NewLine, StandardConsole.Transcript.Last());
        }

        [Fact]
        public void SetNameAndPauseCommandsChangeThePlayerNameAndThePause()
        {
            Assert.NotNull(TheGame.Instance);
            string name = UserSettings.Default.PlayerName;
            try
            {
                // set writes the setting in memory.
                CommandParser.ProcessCommand("set PlayerName Ann");
                Assert.Equal("Ann", UserSettings.Default.PlayerName);
                CommandParser.ProcessCommand("name Ann Lee");
                // Reload shows the name command also saved the new value.
                UserSettings.Default.Reload();
                Assert.Equal("Ann Lee", UserSettings.Default.PlayerName);
                CommandParser.ProcessCommand("pause");
                Assert.True(GameManager.Paused);
                // pause toggles, so a second call resumes.
                CommandParser.ProcessCommand("pause");
                Assert.False(GameManager.Paused);
            }
            finally
            {
                GameManager.Paused = false;
                UserSettings.Default.PlayerName = name;
                // Saving restores the stored name as well as the one in memory.
                UserSettings.Default.Save();
            }
        }

        [Fact]
        public void MoveToAndLookAtCommandsPlaceAndTurnTheCamera()
        {
            KeepingTheCamera(() =>
            {
                Camera camera = GraphicsHelper.ActiveCamera;
                Vector3 view = camera.TargetDirection;
                // moveto changes the position but keeps the view direction.
                CommandParser.ProcessCommand("moveto 1 2 3");
                Assert.Equal(new Vector3(1, 2, 3), camera.Position);
                AssertNear(view, camera.TargetDirection);
                // From (1, 2, 3) to (1, 6, 6) is (0, 4, 3), of length 5.
                CommandParser.ProcessCommand("lookat 1 6 6");
                // (0, 4, 3) / 5
                AssertNear(new Vector3(0, 0.8f, 0.6f), camera.TargetDirection);
            });
        }

        [Fact]
        public void BindCommandBindsAKeyToACommandAndWithoutOneWritesItsUsage()
        {
            TestTrench trench = TheGame.Instance;
            try
            {
                CommandParser.ProcessCommand("bind F7 pause");
                // The bound key runs pause when typed.
                trench.Type(Keys.F7);
                Assert.True(GameManager.Paused);
                CommandParser.ProcessCommand("bind F7");
                Assert.Equal("Command usage: bind <key> <command>" + Environment.NewLine, StandardConsole.Transcript.Last());
            }
            finally
            {
                GameManager.Paused = false;
                // A frame after unpausing lets the game run again with normal state.
                trench.Frame(0);
            }
        }

        [Fact]
        public void ExitCommandEndsTheRunningGame()
        {
            Assert.NotNull(TheGame.Instance);
            // A throwaway game is used, with GameManager.Game pointed at it so the exit command
            // acts on it, and the finally points it back at the shared game.
            using (Game game = new Game())
            {
                // The GraphicsDeviceManager registers itself with the game, which Run needs in
                // order to start.
                new GraphicsDeviceManager(game);
                ExitOnFirstFrame component = new ExitOnFirstFrame(game);
                game.Components.Add(component);
                GameManager.Game = game;
                try
                {
                    game.Run();
                }
                finally
                {
                    GameManager.Game = TheGame.Instance;
                }
                // Frames equal to 1 shows Run ended after the first Update, well before the
                // 100-frame fallback.
                Assert.Equal(1, component.Frames);
            }
        }

        private class ExitOnFirstFrame : GameComponent
        {
            public int Frames;

            public ExitOnFirstFrame(Game game)
                : base(game)
            {
            }

            // Exits by itself after 100 frames, so a broken command cannot hang the run.
            public override void Update(GameTime gameTime)
            {
                // Frames is incremented before the comparison, so the first Update sees 1.
                if (++Frames == 1)
                {
                    CommandParser.ProcessCommand("exit");
                }
                else if (Frames > 100)
                {
                    Game.Exit();
                }
            }
        }

        /// <summary>
        /// Runs a test with the mouse centred and restores the camera position, view, keys and
        /// mouse afterwards, even when the test fails.
        /// </summary>
        private static void KeepingTheCamera(Action test)
        {
            CentreMouse();
            Camera camera = GraphicsHelper.ActiveCamera;
            Vector3 position = camera.Position, view = camera.TargetDirection;
            try
            {
                test();
            }
            finally
            {
                InputFeed.ReleaseAll();
                CentreMouse();
                PlaceCamera(position, view);
            }
        }

        /// <summary>
        /// 300 pixels right of centre over a 0.12 s frame turns the camera, and centring with a
        /// zero-length frame stops further turning.
        /// </summary>
        private static void TurnRightWithTheMouse()
        {
            InputFeed.MoveMouse(700, 300);
            TheGame.Instance.Frame(0.12);
            CentreMouse();
        }

        private static void CentreMouse()
        {
            // 400, 300 is treated as the centre, where the mouse turns nothing, and a zero-length
            // frame applies it without moving.
            InputFeed.MoveMouse(400, 300);
            TheGame.Instance.Frame(0);
        }

        private static void PlaceCamera(Vector3 position, Vector3 direction)
        {
            GraphicsHelper.ActiveCamera.Position = position;
            GraphicsHelper.ActiveCamera.LookAt(position + direction);
        }

        /// <summary>
        /// Presses all keys for one frame of the given length, then releases them and runs a
        /// zero-length frame so no further movement happens.
        /// </summary>
        private static void Hold(double seconds, params Keys[] keys)
        {
            Array.ForEach(keys, InputFeed.Press);
            TheGame.Instance.Frame(seconds);
            Array.ForEach(keys, InputFeed.Release);
            TheGame.Instance.Frame(0);
        }

        private static void AssertMoves(Keys key, Vector3 offset, params Keys[] modifiers)
        {
            Vector3 before = GraphicsHelper.ActiveCamera.Position;
            // Modifiers are pressed in the same frame as the key, so they apply to its movement.
            Hold(0.1, modifiers.Concat(new[] { key }).ToArray());
            AssertNear(before + offset, GraphicsHelper.ActiveCamera.Position);
        }

        internal static void AssertNear(Vector3 expected, Vector3 actual)
        {
            // Allows for float rounding in the camera arithmetic.
            Assert.True(Vector3.Distance(expected, actual) < 1e-4f, "expected " + expected + ", got " + actual);
        }

        // Whether the last frame has a pixel with more red than the threshold in the rectangle.
        private static bool HasLitPixels(int left, int top, int width, int height, int threshold)
        {
            GraphicsDevice device = GraphicsHelper.GraphicsDevice;
            int frameWidth = device.Viewport.Width;
            // A new texture the size of the viewport receives the back buffer on each call.
            ResolveTexture2D texture = new ResolveTexture2D(device, frameWidth, device.Viewport.Height, 1, SurfaceFormat.Color);
            device.ResolveBackBuffer(texture);
            Color[] pixels = new Color[frameWidth * device.Viewport.Height];
            texture.GetData(pixels);
            // Pixels are stored row by row, so (x, y) is at y * width + x, and the rectangle must
            // lie inside the viewport.
            return Enumerable.Range(top, height).Any(y => Enumerable.Range(left, width).Any(x => pixels[y * frameWidth + x].R > threshold));
        }
    }
}
