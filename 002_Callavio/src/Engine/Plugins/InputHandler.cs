/*
 * Polls the keyboard and mouse once per frame into static fields and turns the changes into
 * callbacks registered per key or per mouse axis. Update first copies the current states into the
 * "old" fields and then reads fresh ones, and comparing the two gives down, held and up
 * transitions. While the console is hidden, the mouse is read as an offset from the viewport
 * centre and then snapped back there, so each frame sees only that frame's motion. When the
 * console takes input, key callbacks are skipped and keystrokes edit the console's input line
 * instead. Key-to-command bindings are kept in a list that can be serialized to XML.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Callavio.Engine.Plugins
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using Console;
    using Console = Callavio.Console;

    /// <summary>
    /// Manages the input devices of this platform.
    /// Publishes relevant events.
    /// </summary>
    public class InputHandler : GameComponent
    {
        /// <summary>
        /// The state of the keyboard on the previous update cycle.
        /// </summary>
        private static KeyboardState oldKeyboardState;

        /// <summary>
        /// The state of the keyboard on the current update cycle.
        /// </summary>
        private static KeyboardState keyboardState;

        /// <summary>
        /// The state of the mouse on the previous update cycle.
        /// </summary>
        private static MouseState oldMouseState;

        /// <summary>
        /// Normalized cursor offset for the current frame, with each axis roughly in -1..1 and
        /// exactly 0 when the cursor sat at the cached centre; Update writes it and uses it to
        /// decide whether to recentre the cursor.
        /// </summary>
        private static Vector2 mousePos;

        /// <summary>
        /// The state of the mouse on the current update cycle.
        /// </summary>
        private static MouseState mouseState;
        /// <summary>
        /// Same per-axis values as mousePos but in double precision, exposed through
        /// RelativeMousePositionX and RelativeMousePositionY.
        /// </summary>
        private static double relativeMousePositionX;
        private static double relativeMousePositionY;
        /// <summary>
        /// Viewport centre in pixels, taken with integer division in Initialize (800x600 gives 400
        /// and 300); Update compares the raw cursor against these and moves the cursor back to
        /// them.
        /// </summary>
        private static int halfWidth;
        private static int halfHeight;
        /// <summary>
        /// Record of BindToCommand calls, used only by SaveMappings; the key handlers themselves
        /// live in keysDown.
        /// </summary>
        private static List<KeyMapping> boundCommands = new List<KeyMapping>();

        /// <summary>
        /// Per-key multicast handlers: keysDown fires on the first frame a key is down, keysPress
        /// on every later frame it stays down, and keysUp on the frame it is released.
        /// </summary>
        static Dictionary<Keys, KeyEventHandler> keysDown = new Dictionary<Keys, KeyEventHandler>();

        static Dictionary<Keys, KeyEventHandler> keysPress = new Dictionary<Keys, KeyEventHandler>();

        static Dictionary<Keys, KeyEventHandler> keysUp = new Dictionary<Keys, KeyEventHandler>();

        /// <summary>
        /// These start as empty lambdas so Update can invoke them without a null check even when
        /// nothing is registered; the Register methods combine further handlers onto them.
        /// </summary>
        static MouseEventHandler mouseMovedX = () => { };
        static MouseEventHandler mouseMovedY = () => { };
        static MouseEventHandler mouseXCenter = () => { };
        static MouseEventHandler mouseYCenter = () => { };

        /// <summary>
        /// Initializes a new instance of the <see cref="InputHandler"/>
        /// class.
        /// </summary>
        /// <param name="game">The game to utilize this component.</param>
        public InputHandler(Game game)
            : base(game)
        {
            // Registering as a service and adding itself to Components means that constructing the
            // handler is enough to make it run each frame.
            Game.Services.AddService(typeof(InputHandler), this);
            Game.Components.Add(this);
            // Lowest possible update order, so input is polled before other components update and
            // they read this frame's states.
            UpdateOrder = int.MinValue;
        }

        /// <summary>
        /// Initializes the current instance.
        /// </summary>
        public override void Initialize()
        {
            // Requires the graphics device service to be present, with a device already created,
            // when Initialize runs, because the viewport size is read here.
            var gdm = (IGraphicsDeviceService)Game.Services.GetService(typeof(IGraphicsDeviceService));
            var device = gdm.GraphicsDevice;
            
            halfWidth = device.Viewport.Width / 2;
            halfHeight = device.Viewport.Height / 2;
            base.Initialize();
        }

        /// <summary>
        /// Gets the state of the keyboard in the current update cycle.
        /// </summary>
        public static KeyboardState KeyboardState
        {
            [DebuggerStepThrough]
            get { return keyboardState; }
        }

        /// <summary>
        /// Gets the state of the keyboard in the previous update cycle.
        /// </summary>
        public static KeyboardState OldKeyboardState
        {
            [DebuggerStepThrough]
            get { return oldKeyboardState; }
        }

        /// <summary>
        /// Gets the state of the mouse in the previous update cycle.
        /// </summary>
        public static MouseState OldMouseState
        {
            [DebuggerStepThrough]
            get { return oldMouseState; }
        }

        /// <summary>
        /// Gets the current position of the mouse.
        /// </summary>
        public static Vector2 MousePosition
        {
            [DebuggerStepThrough]
            get { return mousePos; }
        }

        /// <summary>
        /// Gets the state of the mouse in the current update cycle.
        /// </summary>
        public static MouseState MouseState
        {
            [DebuggerStepThrough]
            get { return mouseState; }
        }

        public static double RelativeMousePositionX
        {
            [DebuggerStepThrough]
            get { return relativeMousePositionX; }
        }

        public static double RelativeMousePositionY
        {
            [DebuggerStepThrough]
            get { return relativeMousePositionY; }
        }

        /// <summary>
        /// Updates the input handler with input states and publishes
        /// relevant events.
        /// </summary>
        /// <param name="gameTime">
        /// The current game time snapshot.
        /// </param>
        public override void Update(GameTime gameTime)
        {
            // The shift must come before the new read, because every transition test compares
            // keyboardState with oldKeyboardState; on the first frame the old states are default
            // values with nothing pressed.
            oldKeyboardState = keyboardState;
            keyboardState = Keyboard.GetState();

            oldMouseState = mouseState;
            mouseState = Mouse.GetState();

            // Mouse look is suspended while the console is visible, so the cursor is neither
            // measured nor recentred.
            if (!(Console.StandardConsole.ConsoleShowing))
            {
                if (mouseState.X != halfWidth)
                {
                    // Logs the previous frame's value, since the new one is computed on the next
                    // line.
                    System.Diagnostics.Debug.WriteLine(relativeMousePositionX.ToString(), "Mouse moved X");
                    // Maps pixel X to -1..1: with width 800, X 600 gives 600/800 = 0.75, times 2
                    // is 1.5, minus 1 is 0.5; X 400 would give 0, but that case is taken by the
                    // else branch.
                    relativeMousePositionX = mouseState.X / (double)GraphicsHelper.GraphicsDevice.Viewport.Width;
                    relativeMousePositionX *= 2;
                    relativeMousePositionX -= 1;
                    mousePos.X = (float)relativeMousePositionX;
                    mouseMovedX();
                }
                else
                {
                    // A cursor exactly at the centre counts as no motion on this axis, so the
                    // centred callback fires instead of the moved callback.
                    relativeMousePositionX = 0;
                    mousePos.X = 0;
                    mouseXCenter();
                }

                if (mouseState.Y != halfHeight)
                {
                    System.Diagnostics.Debug.WriteLine(relativeMousePositionY.ToString(), "Mouse moved Y");
                    relativeMousePositionY = mouseState.Y / (double)GraphicsHelper.GraphicsDevice.Viewport.Height;
                    relativeMousePositionY *= 2;
                    relativeMousePositionY -= 1;
                    mousePos.Y = (float)relativeMousePositionY;
                    mouseMovedY();
                }
                else
                {
                    relativeMousePositionY = 0;
                    mousePos.Y = 0;
                    mouseYCenter();
                }

                // The cursor is recentred only when some axis moved; after the jump, the next
                // frame's reading starts at the centre again and measures fresh movement.
                if (mousePos != Vector2.Zero)
                    Mouse.SetPosition(halfWidth, halfHeight);
            }

            // Registered key callbacks and console typing are mutually exclusive within a frame,
            // chosen by this console flag.
            if (!Console.StandardConsole.RedirectInputToConsole)
            {
                // Each frame runs handlers in the order down, press, up; a key with both down and
                // press handlers fires down on its first frame and press from the next frame on.
                foreach (var key in keysDown)
                {
                    if (keyboardState.IsKeyDown(key.Key) && oldKeyboardState.IsKeyUp(key.Key))
                    {
                        System.Diagnostics.Debug.WriteLine(key.Key + " down.", gameTime.TotalGameTime.ToString());
                        key.Value();
                    }
                }

                foreach (var key in keysPress)
                {
                    if (keyboardState.IsKeyDown(key.Key) && oldKeyboardState.IsKeyDown(key.Key))
                    {
                        key.Value();
                    }
                }

                // Release is the mirror of the down test: down last frame, up now.
                foreach (var key in keysUp)
                {
                    if (oldKeyboardState.IsKeyDown(key.Key) && keyboardState.IsKeyUp(key.Key))
                    {
                        System.Diagnostics.Debug.WriteLine(key.Key + " up.", gameTime.TotalGameTime.ToString());
                        key.Value();
                    }
                }
            }
            else
            {
                // The else-if chain handles at most one of tilde, Enter, Backspace or Space per
                // frame, and ordinary characters only when none of those was just pressed, so
                // characters typed in the same frame as Enter are dropped.
                if (IsKeyJustPressed(Keys.OemTilde))
                {
                    DefaultCommands.ToggleConsole(null);
                }
                else if (IsKeyJustPressed(Keys.Enter))
                {
                    // The line is read and cleared before parsing, so it is emptied and kept in
                    // the transcript even when the command fails.
                    var command = Console.StandardConsole.InputLine.ToString();

                    Console.StandardConsole.Transcript.Add(command);
                    Console.StandardConsole.InputLine.Remove(0,Console.StandardConsole.InputLine.Length);
                    try
                    {
                        Console.CommandParser.ProcessCommand(command);
                    }
                    catch (CommandFailedException ex)
                    {
                        // Only CommandFailedException becomes a console message, built from the
                        // first entry of its Commands; any other exception from the parser
                        // propagates out of Update.
                        Console.StandardConsole.WriteLine(ex.Commands[0] + ": Invalid command.");
                    }
                }
                else if (IsKeyJustPressed(Keys.Back))
                {
                    // Backspace on an empty line does nothing, rather than calling Remove with a
                    // negative index.
                    if (Console.StandardConsole.InputLine.Length >= 1)
                    {
                        Console.StandardConsole.InputLine.Remove(Console.StandardConsole.InputLine.Length - 1, 1);
                    }
                }
                else if (IsKeyJustPressed(Keys.Space))
                {
                    Console.StandardConsole.InputLine.Append(' ');
                }
                else
                {
                    foreach (var key in keyboardState.GetPressedKeys())
                    {
                        // Keys held since last frame are skipped so that holding a key types it
                        // once; Shift keys are skipped because they only choose the case.
                        if (oldKeyboardState.IsKeyDown(key) || key == Keys.LeftShift || key == Keys.RightShift)
                            continue;

                        var representation = "";
                        var isNumber = false;

                        switch (key)
                        {
                            case Keys.D0:
                            case Keys.D1:
                            case Keys.D2:
                            case Keys.D3:
                            case Keys.D4:
                            case Keys.D5:
                            case Keys.D6:
                            case Keys.D7:
                            case Keys.D8:
                            case Keys.D9:
                                // Digit keys are named D0 to D9, so dropping the first character
                                // leaves the digit, e.g. D7 becomes "7".
                                representation = key.ToString().Substring(1);
                                isNumber = true;
                                break;
                            default:
                                representation = key.ToString();
                                isNumber = false;
                                break;
                        }
                        // Only one-character key names (letter keys such as A) and digits are
                        // appended; longer names such as OemComma or NumPad5 are ignored. With
                        // Shift held, A appends "A", otherwise "a"; digits are unchanged by case.
                        if (key.ToString().Length == 1 || isNumber)
                            if ((keyboardState.IsKeyDown(Keys.LeftShift) || keyboardState.IsKeyDown(Keys.RightShift)))
                                Console.StandardConsole.InputLine.Append(representation.ToUpper());
                            else
                                Console.StandardConsole.InputLine.Append(representation.ToLower());
                    }
                }
            }
        }

        /// <summary>
        /// True only on the frame the key goes from up to down, so holding it does not repeat.
        /// </summary>
        private static bool IsKeyJustPressed(Keys k)
        {
            return keyboardState.IsKeyDown(k) && oldKeyboardState.IsKeyUp(k);
        }

        /// <summary>
        /// Registers down and up handlers on one key in one call; each goes through the same
        /// append-or-create logic, so repeated calls stack handlers rather than replacing them.
        /// </summary>
        [DebuggerStepThrough]
        public static void RegisterKey(Keys key, KeyEventHandler keyDown, KeyEventHandler keyUp)
        {
            RegisterKeyDown(key, keyDown);
            RegisterKeyUp(key, keyUp);
        }

        [DebuggerStepThrough]
        public static void RegisterKey(Keys key, KeyEventHandler keyDown, KeyEventHandler keyPress, KeyEventHandler keyUp)
        {
            RegisterKeyDown(key, keyDown);
            RegisterKeyPress(key, keyPress);
            RegisterKeyUp(key, keyUp);
        }

        [DebuggerStepThrough]
        private static void RegisterKeyPress(Keys key, KeyEventHandler handler)
        {
            // An existing entry gets the handler combined onto its multicast delegate, so adding
            // the same handler twice makes it run twice per frame.
            if (keysPress.ContainsKey(key))
            {
                keysPress[key] += handler;
                Trace.WriteLine("Added a new listener for " + key, "Key Press registered");
            }
            else
            {
                keysPress.Add(key, handler);
                Trace.WriteLine("Created listener for " + key, "Key Press registered");
            }
        }

        public static void BindToCommand(Keys key, string command)
        {
            // bound.Execute on a struct makes the delegate target a boxed copy, so the command
            // text is fixed at bind time.
            var bound = new CommandStruct(){command=command};
            boundCommands.Add(new KeyMapping(key,command));
            // Bindings go through the key-down path, so the command runs once, on the first frame
            // the key is down, and only while input is not redirected to the console.
            RegisterKeyDown(key, bound.Execute);
        }

        /// <summary>
        /// Replacing this list changes only what SaveMappings writes; handlers already registered
        /// by BindToCommand stay in keysDown.
        /// </summary>
        public static List<KeyMapping> BoundCommands
        {
            get { return boundCommands; }
            set { boundCommands = value; }
        }

        /// <summary>
        /// Registers a keyboard event.
        /// </summary>
        /// <param name="key">The key to register.</param>
        /// <param name="handler">The KeyEventHandler which wil handle the event.</param>
        [DebuggerStepThrough]
        public static void RegisterKeyDown(Keys key, KeyEventHandler handler)
        {
            // Same append-or-create rule as RegisterKeyPress, applied to keysDown.
            if (keysDown.ContainsKey(key))
            {
                keysDown[key] += handler;
                Trace.WriteLine("Added a new listener for " + key, "Key Down registered");
            }
            else
            {
                keysDown.Add(key, handler);
                Trace.WriteLine("Created listener for " + key, "Key Down registered");
            }
        }

        [DebuggerStepThrough]
        public static void RegisterMouseMovedX(MouseEventHandler handler)
        {
            mouseMovedX += handler;
        }

        [DebuggerStepThrough]
        public static void RegisterMouseMovedY(MouseEventHandler handler)
        {
            mouseMovedY += handler;
        }

        [DebuggerStepThrough]
        public static void RegisterMouseMovement(MouseEventHandler handler)
        {
            // A handler registered here sits in both axis delegates, so it can run twice in one
            // frame when the cursor moved on both X and Y.
            mouseMovedX += handler;
            mouseMovedY += handler;
        }

        [DebuggerStepThrough]
        public static void RegisterMouseXCentered(MouseEventHandler handler)
        {
            mouseXCenter += handler;
        }

        [DebuggerStepThrough]
        public static void RegisterMouseYCentered(MouseEventHandler handler)
        {
            mouseYCenter += handler;
        }

        [DebuggerStepThrough]
        public static void RegisterMouseCentered(MouseEventHandler handler)
        {
            // Likewise, the handler runs up to twice per frame when both axes sit at the centre,
            // which includes every frame without movement while the console is hidden.
            mouseXCenter += handler;
            mouseYCenter += handler;
        }

        /// <summary>
        /// Registers a keyboard event.
        /// </summary>
        /// <param name="key">The key to register.</param>
        /// <param name="handler">The KeyEventHandler which wil handle the event.</param>
        [DebuggerStepThrough]
        public static void RegisterKeyUp(Keys key, KeyEventHandler handler)
        {
            if (keysUp.ContainsKey(key))
            {
                keysUp[key] += handler;
                Trace.WriteLine("Added a new listener for " + key, "Key Up registered");
            }
            else
            {
                keysUp.Add(key, handler);
                Trace.WriteLine("Created listener for " + key, "Key Up registered");
            }
        }

        public static void SaveMappings(string filename)
        {
            // FileMode.Create overwrites an existing file, and the using block closes the file
            // after writing.
            using (var stream = File.Open(filename, FileMode.Create, FileAccess.Write))
            {
                SaveMappings(stream);
            }
        }

        [BindCommand("SaveKeyMappings", BoundKey = Keys.F1)]
        public static void SaveMappingsCommand(string[] commands)
        {
            // The command arguments are ignored and the path is relative, so the file lands in the
            // process's current directory.
            SaveMappings("keys.xml");
        }

        public static void SaveMappings(Stream stream)
        {
            // XmlSerializer writes each mapping through its public read/write Key and Command
            // properties; the stream is left open for the caller.
            var serializer = new XmlSerializer(typeof(List<KeyMapping>));
            serializer.Serialize(stream, boundCommands);
        }

        /// <summary>
        /// Both members have public setters so XmlSerializer can serialize the struct; instances
        /// are created by BindToCommand.
        /// </summary>
        public struct KeyMapping
        {
            private Keys key;
            private string command;

            public Keys Key
            {
                get { return key; }
                set { key = value; }
            }

            public string Command
            {
                get { return command; }
                set { command = value; }
            }

            public KeyMapping(Keys key, string command)
            {
                this.key = key;
                this.command = command;
            }
        }

        [System.Serializable]
        struct CommandStruct
        {
            public string command;
            public void Execute()
            {
                // Unlike the Enter path in Update, no exception is caught here, so a failing bound
                // command propagates out of the key-down loop in Update.
                Console.CommandParser.ProcessCommand(command);
            }
        }
    }
}
