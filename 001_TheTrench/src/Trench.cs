using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Callavio;
using Callavio.AI;
using Callavio.AI.Entities;
using Callavio.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Callavio.Engine.Plugins;

namespace The_Trench
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Trench : Game
    {
        private GraphicsDeviceManager graphics;
        private ContentManager content;
        private GameManager gm;
        private bool fullscreen;
        private Texture2D background;

        public Trench()
        {
            Debug.WriteLine(Assembly.GetExecutingAssembly().FullName);
            graphics = new GraphicsDeviceManager(this);
            content = new ContentManager(Services);
            gm = new GameManager(this);

            // create and register an FpsCounter
            Components.Add(new FpsCounter(this));

            //-------------SETTINGS-------------//
            graphics.SynchronizeWithVerticalRetrace = Callavio.Properties.Settings.Default.VSync;
            graphics.PreferMultiSampling = Callavio.Properties.Settings.Default.AntiAliasing;
            // This applies the vsync and multisampling preferences saved in the settings.
            graphics.ApplyChanges();

            // setting this to false seems to allow the drivers to override vsync, which is annoyingly huge
            IsFixedTimeStep = false;
            //--------------------------------//

            //----------------------------------------------

            InputHandler.RegisterKeyDown(Keys.Escape,
                        delegate() { Exit(); });

            InputHandler.RegisterKeyDown(Keys.F1,
                            delegate()
                            {
                                // Show is non-modal, so the game loop keeps running behind the
                                // settings window. Pausing keeps the world frozen while it is
                                // open.
                                System.Windows.Forms.Form form = new SettingsPage();
                                form.Show();
                                GameManager.Paused = true;
                            });

            //----------------------------------------------
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            Entity entity;
            foreach (IGameComponent comp in Components)
            {
                entity = comp as Entity;
                if (entity != null)
                {
                    Debug.WriteLine(entity.Name + " loaded.", "Entity loading");
                }
            }

            if (fullscreen)
            {
                // The back buffer takes the desktop display size before toggling, so full screen
                // runs at that resolution.
                graphics.PreferredBackBufferHeight = graphics.GraphicsDevice.DisplayMode.Height;
                graphics.PreferredBackBufferWidth = graphics.GraphicsDevice.DisplayMode.Width;

                graphics.ToggleFullScreen();
            }
            
            if (Callavio.Properties.Settings.Default.AntiAliasing)
            {
                graphics.GraphicsDevice.PresentationParameters.MultiSampleType = Callavio.Properties.Settings.Default.AASampleType;
            }

            // This commits the back buffer and multisample changes before base.Initialize
            // initializes the components.
            graphics.ApplyChanges();
            base.Initialize();
        }

        /// <summary>
        /// LoadGraphicsContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            // This is true on the first load and when the device is recreated. It is false on a
            // plain device reset, when the loaded content survives.
            if (loadAllContent)
            {
                GameManager.LoadPlayerCharacter();
                gm.CreateNpcCharacter("Content\\Models\\Characters\\smallOffice", "Supr-Neva");
                string[] textureFiles = Directory.GetFiles(Path.Combine("Content", "Textures", "Background"));
                // The content manager loads by asset name without extension, so only the file name
                // of a randomly picked file is kept. Next(Length) gives an index from 0 to Length
                // - 1; an empty folder makes the indexing throw.
                background = content.Load<Texture2D>(@".\Content\Textures\Background\" + Path.GetFileNameWithoutExtension(textureFiles[gm.Random.Next(textureFiles.Length)]));

                Window.Title = "The Trench";
            }
        }

        /// <summary>
        /// UnloadGraphicsContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadGraphicsContent(bool unloadAllContent)
        {
            // This mirrors the load: content is released only when the device is really lost, not
            // on a reset.
            if (unloadAllContent)
            {
                content.Unload();
            }
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // While paused, base.Update is skipped, so no game component updates. Draw still runs,
            // so the last state keeps being rendered.
            if (!GameManager.Paused)
            {
                base.Update(gameTime);
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Clearing comes first each frame, and base.Draw comes last, so components such as the
            // FpsCounter draw over the models.
            graphics.GraphicsDevice.Clear(Color.Black);

            foreach (Agent agent in GameManager.AIManager.Agents)
            {
                GraphicsHelper.DrawClippedModel(agent.Model);
            }

            base.Draw(gameTime);
        }
    }
}
