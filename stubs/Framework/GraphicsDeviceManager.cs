// Stand-in for the XNA Framework's GraphicsDeviceManager, which no package registry serves for
// this platform (net48 on Mono). It registers itself as the game's graphics device service and
// owns a GraphicsDevice over an in-memory back buffer of the preferred size; the preferences
// without a software counterpart (vertical sync, multisampling) are only stored. 3D drawing is
// accepted and not rasterised: the renderer is not rebuilt.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GraphicsDeviceManager : IGraphicsDeviceService, IDisposable
    {
        private readonly Game game;
        private GraphicsDevice device;

        public GraphicsDeviceManager(Game game)
        {
            if (game == null)
            {
                throw new ArgumentNullException("game");
            }
            this.game = game;
            SynchronizeWithVerticalRetrace = true;
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
        }

        public bool SynchronizeWithVerticalRetrace { get; set; }
        public bool PreferMultiSampling { get; set; }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool IsFullScreen { get; set; }

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                if (device == null)
                {
                    device = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight);
                }
                return device;
            }
        }

        public void ApplyChanges()
        {
            if (device == null)
            {
                device = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight);
            }
            else if (device.BackBuffer.Width != PreferredBackBufferWidth || device.BackBuffer.Height != PreferredBackBufferHeight)
            {
                device.Resize(PreferredBackBufferWidth, PreferredBackBufferHeight);
            }
            game.SyncWindow();
        }

        public void ToggleFullScreen()
        {
            IsFullScreen = !IsFullScreen;
            game.SyncWindow();
        }

        public void Dispose()
        {
            if (device != null)
            {
                device.Dispose();
                device = null;
            }
        }
    }
}
