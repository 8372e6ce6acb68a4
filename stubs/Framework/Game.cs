// Stand-in for the XNA Framework's Game class and its window, which no package registry serves
// for this platform (net48 on Mono). Game keeps components and services, initialises, updates and
// draws its components, and Run() opens a Windows Forms window that shows the graphics device's
// back buffer each frame and feeds keyboard and mouse events to the input state. Nothing touches
// Windows Forms before Run, so games can be built and drawn without a display.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SD = System.Drawing;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only the four fields and this constructor exist in this stub; XNA's Rectangle also has edge
    /// properties, Contains, Intersects and equality members.
    /// </summary>
    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }

    /// <summary>
    /// Only Title is kept in this stub; XNA's GameWindow also exposes ClientBounds, Handle and user
    /// resizing.
    /// </summary>
    public class GameWindow
    {
        private readonly Game game;
        private string title = "";

        internal GameWindow(Game game)
        {
            this.game = game;
        }

        public string Title
        {
            get { return title; }
            set
            {
                title = value ?? "";
                Form form = game.Form;
                if (form != null && form.Text != title)
                {
                    form.Text = title;
                }
            }
        }
    }

    public class Game : IDisposable
    {
        private readonly GameComponentCollection components = new GameComponentCollection();
        private readonly GameServiceContainer services = new GameServiceContainer();
        private readonly GameWindow window;
        private bool initialized;
        private bool exitRequested;
        private GameForm form;

        public Game()
        {
            window = new GameWindow(this);
            IsFixedTimeStep = true;
            components.ComponentAdded += delegate(object sender, GameComponentCollectionEventArgs e)
            {
                if (initialized)
                {
                    e.GameComponent.Initialize();
                }
            };
        }

        public GameComponentCollection Components
        {
            get { return components; }
        }

        public GameServiceContainer Services
        {
            get { return services; }
        }

        public GameWindow Window
        {
            get { return window; }
        }

        public bool IsFixedTimeStep { get; set; }

        internal Form Form
        {
            get { return form; }
        }

        internal SD.Bitmap BackBuffer
        {
            get
            {
                IGraphicsDeviceService service = services.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
                GraphicsDevice device = service == null ? null : service.GraphicsDevice;
                return device == null ? null : device.BackBuffer;
            }
        }

        public void Run()
        {
            exitRequested = false;
            Initialize();
            LoadGraphicsContent(true);
            try
            {
                form = new GameForm(this);
                form.Text = window.Title;
                SD.Bitmap backBuffer = BackBuffer;
                form.ClientSize = backBuffer == null ? new SD.Size(800, 600) : backBuffer.Size;
                form.FormClosed += delegate { exitRequested = true; };
                InputFeed.Window = form;
                SyncWindow();
                form.Show();

                // The frame length is fixed at 1/60 s in this stub, with no TargetElapsedTime
                // property to change it as XNA has.
                TimeSpan frame = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
                Stopwatch clock = Stopwatch.StartNew();
                TimeSpan last = TimeSpan.Zero;
                while (!exitRequested)
                {
                    // The frame counts from here: Mono's DoEvents waits a while after a paint.
                    TimeSpan frameStart = clock.Elapsed;
                    Application.DoEvents();
                    if (exitRequested)
                    {
                        break;
                    }
                    TimeSpan now = clock.Elapsed;
                    // Game time here is the measured clock time for both real and game time, with
                    // one Update per frame; under XNA's fixed time step the elapsed game time is
                    // TargetElapsedTime, and several updates may run to catch up.
                    GameTime gameTime = new GameTime(now, now - last, now, now - last);
                    last = now;
                    Update(gameTime);
                    Draw(gameTime);
                    if (exitRequested || form.IsDisposed)
                    {
                        break;
                    }
                    form.Present();
                    TimeSpan rest = frame - (clock.Elapsed - frameStart);
                    Thread.Sleep(!IsFixedTimeStep ? TimeSpan.FromMilliseconds(1) : rest > TimeSpan.Zero ? rest : TimeSpan.Zero);
                }
                UnloadGraphicsContent(true);
            }
            finally
            {
                InputFeed.Window = null;
                InputFeed.ReleaseAll();
                if (form != null)
                {
                    form.Close();
                    form.Dispose();
                    form = null;
                    Application.DoEvents();
                }
            }
        }

        public void Exit()
        {
            exitRequested = true;
        }

        // Follows the graphics device manager's full-screen flag and back buffer size.
        internal void SyncWindow()
        {
            if (form == null || form.IsDisposed)
            {
                return;
            }
            GraphicsDeviceManager manager = services.GetService(typeof(IGraphicsDeviceService)) as GraphicsDeviceManager;
            bool fullScreen = manager != null && manager.IsFullScreen;
            if (fullScreen)
            {
                // Maximised and sized to the screen, since without a window manager maximising does nothing.
                form.FormBorderStyle = FormBorderStyle.None;
                form.Bounds = Screen.FromControl(form).Bounds;
                form.WindowState = FormWindowState.Maximized;
            }
            else
            {
                form.WindowState = FormWindowState.Normal;
                form.FormBorderStyle = FormBorderStyle.FixedSingle;
                SD.Bitmap backBuffer = BackBuffer;
                if (backBuffer != null && form.ClientSize != backBuffer.Size)
                {
                    form.ClientSize = backBuffer.Size;
                }
            }
        }

        protected virtual void Initialize()
        {
            // Components added while initialising are initialised too, each exactly once.
            HashSet<IGameComponent> done = new HashSet<IGameComponent>();
            bool more = true;
            while (more)
            {
                more = false;
                foreach (IGameComponent component in components.ToArray())
                {
                    if (components.Contains(component) && done.Add(component))
                    {
                        component.Initialize();
                        more = true;
                    }
                }
            }
            initialized = true;
        }

        protected virtual void LoadGraphicsContent(bool loadAllContent)
        {
        }

        protected virtual void UnloadGraphicsContent(bool unloadAllContent)
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (IUpdateable updateable in components.OfType<IUpdateable>().OrderBy(u => u.UpdateOrder).ToArray())
            {
                if (updateable.Enabled)
                {
                    updateable.Update(gameTime);
                }
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (IDrawable drawable in components.OfType<IDrawable>().OrderBy(d => d.DrawOrder).ToArray())
            {
                if (drawable.Visible)
                {
                    drawable.Draw(gameTime);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            foreach (IDisposable component in components.OfType<IDisposable>().ToArray())
            {
                component.Dispose();
            }
            IDisposable graphics = services.GetService(typeof(IGraphicsDeviceService)) as IDisposable;
            if (graphics != null)
            {
                graphics.Dispose();
            }
        }

        private sealed class GameForm : Form
        {
            private readonly Game game;

            public GameForm(Game game)
            {
                this.game = game;
                SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
                FormBorderStyle = FormBorderStyle.FixedSingle;
                MaximizeBox = false;
                StartPosition = FormStartPosition.CenterScreen;
                KeyPreview = true;
                BackColor = SD.Color.Black;
            }

            public void Present()
            {
                Invalidate();
                Update();
            }

            protected override bool IsInputKey(System.Windows.Forms.Keys keyData)
            {
                return true;
            }

            protected override void OnPaintBackground(PaintEventArgs e)
            {
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                SD.Bitmap backBuffer = game.BackBuffer;
                if (backBuffer == null)
                {
                    e.Graphics.Clear(SD.Color.Black);
                }
                else if (backBuffer.Size == ClientSize)
                {
                    e.Graphics.DrawImageUnscaled(backBuffer, 0, 0);
                }
                else
                {
                    e.Graphics.DrawImage(backBuffer, ClientRectangle);
                }
            }

            protected override void OnKeyDown(KeyEventArgs e)
            {
                InputFeed.Press(Map(e.KeyCode));
                e.Handled = true;
                base.OnKeyDown(e);
            }

            protected override void OnKeyUp(KeyEventArgs e)
            {
                InputFeed.Release(Map(e.KeyCode));
                e.Handled = true;
                base.OnKeyUp(e);
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                InputFeed.MoveMouse(e.X, e.Y);
                base.OnMouseMove(e);
            }

            protected override void OnDeactivate(EventArgs e)
            {
                InputFeed.ReleaseAll();
                base.OnDeactivate(e);
            }

            private static Input.Keys Map(System.Windows.Forms.Keys key)
            {
                switch (key)
                {
                    case System.Windows.Forms.Keys.ShiftKey:
                        return Input.Keys.LeftShift;
                    case System.Windows.Forms.Keys.ControlKey:
                        return Input.Keys.LeftControl;
                    case System.Windows.Forms.Keys.Menu:
                        return Input.Keys.LeftAlt;
                    default:
                        // Both enumerations use the Windows virtual-key codes.
                        return (Input.Keys)(int)key;
                }
            }
        }
    }
}
