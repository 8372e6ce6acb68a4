/*
 * Central engine component whose constructor builds and wires the game's subsystems. It exposes
 * most of them through static properties, so other code reaches the player, AI, weapons, camera,
 * level, scripts and current game state without holding a reference. Because these are statics, a
 * second GameManager would overwrite the first one's. The player manager is created first, because
 * the AI and weapon manager names are built from the player's name. Initialize loads graphics
 * resources into GraphicsHelper and then disables this component. LoadPlayerCharacter and
 * CreateNpcCharacter apply level and model data to the player and to new agents.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Callavio.AI;
using Callavio.AI.Entities;
using Callavio.AI.Entities.Managers;
using Callavio.Console;
using Callavio.Engine;
using Callavio.Engine.GameStates;
using Callavio.Engine.Plugins;
using Callavio.HUD;
using Callavio.Levels;
using Callavio.Physics;
using Callavio.Player;
using Callavio.Rendering;
using Callavio.Scripting;
using Callavio.Weapons;

namespace Callavio
{
    public class GameManager : GlobalManager
    {
        /// <summary>
        /// Instance generator used to pick a model when CreateNpcCharacter is given "{Random}".
        /// </summary>
        System.Random random = new System.Random();

        /// <summary>
        /// Created in the constructor with no root directory set, so asset paths are used exactly
        /// as given.
        /// </summary>
        ContentManager content;

        static bool paused;
        static ScriptManager scriptManager;
        static Game game;
        /// <summary>
        /// The level starts as an empty Level, so Level and its ParticleSystems are available
        /// before any level is assigned.
        /// </summary>
        static Level level = new Level();
        static Camera camera;
        static bool debugging = false;
        static PlayerManager playerManager;
        static AIManager aiManager;
        static WeaponManager weaponManager;
        static GameState currentState;

        public GameManager(Game game)
            : base("Game Manager", false, game)
        {
            // The check runs before any static is overwritten, so a null game leaves the earlier
            // state untouched.
            if (game == null)
                throw new ArgumentNullException("game");

            // All Trace output, including the bind command's message, also goes to the console
            // listener. Each construction adds one more listener.
            System.Diagnostics.Trace.Listeners.Add(new Callavio.Console.Console.ConsoleTraceListener());

            //Store game instance
            GameManager.game = game;

            //Instantiate managers
            playerManager = new PlayerManager("", game);            

            //Instantiate AI
            aiManager = new AIManager(playerManager.PlayerName + Resources.AIManager, game);

            //Set up rendering
            content = new ContentManager(game.Services);
            camera = new Camera(game);
            // Registered in game.Components so the game drives the camera along with its other
            // components.
            game.Components.Add(camera);

            // Like the AI manager, the name depends on playerManager, which must already exist.
            weaponManager = new WeaponManager(playerManager.PlayerName + " Weapon Manager", game);

            //Initialise the physics system
            new PhysicsManager(game);

            // The script manager is stored in a static, which the ScriptManager property returns.
            scriptManager = new ScriptManager("Script manager", game);
            //Tell the console to use defaults for commands and error handling.
            CommandParser.ScanForBoundCommands();

            // State
            currentState = new MenuGameState();


            new InputHandler(game);

            // Console
            StandardConsole.DefaultConsole = new Callavio.Console.Console();
			HeadsUpDisplayComponent headsUp = new HeadsUpDisplayComponent();
			headsUp.Visible = true;
			// The game draws components in ascending DrawOrder, so Int32.MaxValue puts the HUD
			// last and on top.
			headsUp.DrawOrder = Int32.MaxValue;
			game.Components.Add(headsUp);

			// Bloom
			BloomComponent bloom = new BloomComponent(game);
			game.Components.Add(bloom);
        }

        #region Public properties

        public static Level Level
        {
            get { return level; }
            set { level = value; }
        }

        public static bool Debugging
        {
            get { return debugging; }
            set { debugging = value; }
        }

        public static bool Paused
        {
            get { return paused; }
            set { paused = value; }
        }

        public static ScriptManager ScriptManager
        {
            get { return scriptManager; }
        }

        static List<IUpdateable> engineManagedComponents = new List<IUpdateable>();
        public static List<IUpdateable> EngineManagedComponents
        {
            get { return GameManager.engineManagedComponents; }
            set { GameManager.engineManagedComponents = value; }
        }

        public static Game Game
        {
            [DebuggerStepThrough]
            get { return GameManager.game; }
            [DebuggerStepThrough]
            set { GameManager.game = value; }
        }

        public static Camera Camera
        {
            [DebuggerStepThrough]
            get { return GameManager.camera; }
            [DebuggerStepThrough]
            set { GameManager.camera = value; }
        } 
        #endregion

        #region Public methods


        /// <summary>
        /// Initialises the GameManager instance.
        /// </summary>
        public override void Initialize()
        {
            // Requires a registered IGraphicsDeviceService, usually the GraphicsDeviceManager,
            // with its device already created. Without the service, the lookup returns null and
            // the next line throws.
            IGraphicsDeviceService graphics = (IGraphicsDeviceService)game.Services.GetService(typeof(IGraphicsDeviceService));
            GraphicsHelper.GraphicsDevice = graphics.GraphicsDevice;
            GraphicsHelper.SpriteBatch = new SpriteBatch(GraphicsHelper.GraphicsDevice);
            // The font path is relative to the working directory, because content has no root
            // directory.
            GraphicsHelper.DefaultFont = content.Load<SpriteFont>(@"Content\Fonts\DefaultFont");

            base.Initialize();
            // Disabling the component after base initialisation means it gets no Update calls; it
            // only performs this set-up.
            this.Enabled = false;
        }

        #endregion

        public static PlayerManager PlayerManager
        {
            [DebuggerStepThrough]
            get { return GameManager.playerManager; }
        }

        public static AIManager AIManager
        {
            [DebuggerStepThrough]
            get { return GameManager.aiManager; }
        }

        public static WeaponManager WeaponManager
        {
            [DebuggerStepThrough]
            get { return GameManager.weaponManager; }
        }

        public static GameState CurrentState
        {
            get { return GameManager.currentState; }
            set { GameManager.currentState = value; }
        }

        /// <summary>
        /// Gives the player the level's start health and puts the camera at its start position,
        /// looking along its start orientation where one is given.
        /// </summary>
        public static void LoadPlayerCharacter()
        {
            PlayerStartInformation start = level.PlayerStartInformation;
            playerManager.Player.Health = start.PlayerStartHealth;
            camera.Position = start.PlayerStartPosition;
            // A zero orientation means none was given, and the camera keeps its current facing.
            // Position (0, 2, 10) with orientation (0, 0, -1) looks at (0, 2, 9).
            if (start.PlayerStartOrientation != Vector3.Zero)
            {
                camera.LookAt(start.PlayerStartPosition + start.PlayerStartOrientation);
            }
        }

        public Random Random
        {
            [DebuggerStepThrough]
            get { return this.random; }
        }

        public void CreateNpcCharacter(string model, string characterName)
        {
            // This method keeps no reference to the agent; it is reachable only through the
            // AIManager registration its constructor performs when that service exists.
            Agent npcCharacter = new Agent(characterName, "Generic", Game);

            npcCharacter.Health = 100f;

            string fileName = Path.GetFileName(model);
            // A model path such as "Models\Npcs\{Random}" picks one file at random from
            // "Models\Npcs". random.Next(n) returns an index from 0 to n - 1.
            if (fileName == "{Random}")
            {
                string[] modelFileNames = Directory.GetFiles(Path.GetDirectoryName(model));

                model = modelFileNames[random.Next(modelFileNames.Length)];
            }

            // Content asset names have no extension, so "Models\Npcs\guard.xnb" loads as the full
            // directory path plus "\guard". GetFullPath resolves the directory against the current
            // directory.
            npcCharacter.Model = content.Load<Model>(Path.GetDirectoryName(Path.GetFullPath(model)) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(model));
            npcCharacter.Visible = true;
            // Visible and Enabled let GamePlayGameState draw and update the new agent.
            npcCharacter.Enabled = true;
        }
    }
}
