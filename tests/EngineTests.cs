/*
 * Checks the engine's wiring and game objects: the services and components the game registers, NPC
 * and player loading, player name resolution, agent state stacks, squads, triggers, agent
 * serialisation, and the game play state's update and draw. Tests that need the running game use
 * the shared instance from TheGame.Instance and change shared state such as GameManager.Level, the
 * camera, the AI manager's agents and the saved settings. Each change is undone in a finally
 * block. Files go into temporary folders from NewFolder and are deleted afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Callavio.AI;
using Callavio.AI.Entities;
using Callavio.AI.States;
using Callavio.Console;
using Callavio.Engine;
using Callavio.Engine.GameStates;
using Callavio.Engine.Plugins;
using Callavio.HUD;
using Callavio.Levels;
using Callavio.ParticleSystems;
using Callavio.ParticleSystems.Emitters;
using Callavio.Physics;
using Callavio.Player;
using Callavio.Rendering;
using Callavio.Scripting;
using Callavio.Weapons;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Callavio.Tests
{
    public class EngineTests
    {
        [Fact]
        public void GameManagerRegistersItsManagersAndComponents()
        {
            Game game = TheGame.Instance;

            // Each of these types must be a service registered under its own type, be exactly that
            // type, and also be in the game's component list.
            Type[] managers = { typeof(PlayerManager), typeof(AIManager), typeof(WeaponManager), typeof(PhysicsManager), typeof(ScriptManager), typeof(GameManager), typeof(InputHandler) };
            foreach (Type type in managers)
            {
                IGameComponent manager = Assert.IsAssignableFrom<IGameComponent>(game.Services.GetService(type));
                Assert.IsType(type, manager);
                Assert.Contains(manager, game.Components);
            }
            string player = GameManager.PlayerManager.PlayerName;
            // The AI and weapon managers are named after the player, with a fixed suffix.
            Assert.Equal(player + " AI Manager", GameManager.AIManager.Name);
            Assert.Equal(player + " Weapon Manager", GameManager.WeaponManager.Name);
            Assert.Contains(GameManager.Camera, game.Components);
            Assert.Contains(StandardConsole.DefaultConsole, game.Components);
            HeadsUpDisplayComponent headsUp = Assert.Single(game.Components.OfType<HeadsUpDisplayComponent>());
            // The heads-up display has the largest possible DrawOrder, so no component can sort
            // after it.
            Assert.Equal(int.MaxValue, headsUp.DrawOrder);
            Assert.Single(game.Components.OfType<BloomComponent>());
            Assert.NotNull(GraphicsHelper.DefaultFont);
        }

        [Fact]
        public void CreateNpcCharacterListsOneAgentWithTheModelOrARandomOneFromTheFolder()
        {
            GameManager manager = (GameManager)TheGame.Instance.Services.GetService(typeof(GameManager));
            string folder = NewFolder();
            // Each file holds one object whose "o" name becomes the name of the model's single
            // mesh, checked below.
            File.WriteAllText(folder + "/alpha.obj", "o alpha\nv 0 0 0\n");
            File.WriteAllText(folder + "/beta.obj", "o beta\nv 1 1 1\n");
            try
            {
                manager.CreateNpcCharacter(folder + "/alpha", "Test alpha NPC");
                // The path is given without its extension, and "{Random}" in place of a name picks
                // one of the models in the folder.
                manager.CreateNpcCharacter(folder + "/{Random}", "Test random NPC");

                // Assert.Single with a name filter proves each call listed exactly one agent under
                // its name.
                Agent alpha = Assert.Single(GameManager.AIManager.Agents, a => a.Name == "Test alpha NPC");
                Assert.Equal("alpha", Assert.Single(alpha.Model.Meshes).Name);
                Assert.True(alpha.Visible);
                Assert.True(alpha.Enabled);
                // A new NPC is shown, enabled and at health 100.
                Assert.Equal(100f, alpha.Health);
                Agent random = Assert.Single(GameManager.AIManager.Agents, a => a.Name == "Test random NPC");
                // Either model may be picked, so any of the two mesh names passes.
                Assert.Contains(Assert.Single(random.Model.Meshes).Name, new[] { "alpha", "beta" });
            }
            finally
            {
                // Removing by the "Test ... NPC" name pattern clears both agents even when an
                // assert failed after only one was made.
                GameManager.AIManager.Agents.RemoveAll(a => a.Name.StartsWith("Test ") && a.Name.EndsWith(" NPC"));
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void LoadPlayerCharacterAppliesTheLevelsPlayerStartInformation()
        {
            Assert.NotNull(TheGame.Instance);
            Camera camera = GameManager.Camera;
            Vector3 position = camera.Position;
            Vector3 direction = camera.TargetDirection;
            // start is the level's own start information, so setting its properties changes what
            // LoadPlayerCharacter reads; finally sets them back to health 100 and zero vectors.
            PlayerStartInformation start = GameManager.Level.PlayerStartInformation;
            float health = GameManager.PlayerManager.Player.Health;
            try
            {
                // The level's own start information keeps its defaults but for the position:
                // health 100, and a zero orientation keeps the direction the camera looks in.
                start.PlayerStartPosition = new Vector3(4, 5, 6);
                // Health is set to 1 first so that the reset to the start health can be seen.
                GameManager.PlayerManager.Player.Health = 1;
                GameManager.LoadPlayerCharacter();
                Assert.Equal(100f, GameManager.PlayerManager.Player.Health);
                Assert.Equal(new Vector3(4, 5, 6), camera.Position);
                TrenchTests.AssertNear(direction, camera.TargetDirection);

                start.PlayerStartHealth = 42;
                start.PlayerStartPosition = new Vector3(1, 2, 3);
                // A nonzero orientation sets the look direction; (0, 0, 5) yields the unit
                // direction (0, 0, 1).
                start.PlayerStartOrientation = new Vector3(0, 0, 5);
                GameManager.LoadPlayerCharacter();
                Assert.Equal(42f, GameManager.PlayerManager.Player.Health);
                Assert.Equal(new Vector3(1, 2, 3), camera.Position);
                Assert.Equal(new Vector3(0, 0, 1), camera.TargetDirection);
            }
            finally
            {
                start.PlayerStartHealth = 100;
                start.PlayerStartPosition = start.PlayerStartOrientation = Vector3.Zero;
                GameManager.PlayerManager.Player.Health = health;
                camera.Position = position;
                camera.LookAt(position + direction);
            }
        }

        [Fact]
        public void PlayerNameComesFromTheArgumentElseTheSettingElseTheSavedUserName()
        {
            string saved = Properties.Settings.Default.PlayerName;
            try
            {
                // An argument wins; an empty or null argument falls back to the setting, and an
                // empty setting falls back to Environment.UserName.
                Assert.Equal("Test argument", new PlayerManager("Test argument", new Game()).PlayerName);
                Properties.Settings.Default.PlayerName = "Test setting";
                Assert.Equal("Test setting", new PlayerManager("", new Game()).PlayerName);
                Properties.Settings.Default.PlayerName = "";
                Assert.Equal(Environment.UserName, new PlayerManager(null, new Game()).PlayerName);
                // Reload drops unsaved changes and reads the stored setting, which the test
                // expects to be the user name after the last constructor.
                Properties.Settings.Default.Reload();
                Assert.Equal(Environment.UserName, Properties.Settings.Default.PlayerName);
            }
            finally
            {
                Properties.Settings.Default.PlayerName = saved;
                // The stored setting was changed on disk, so the value from before the test is
                // written back.
                Properties.Settings.Default.Save();
            }
        }

        [Fact]
        public void AgentStateStackIsIdleWhenEmptyAndIndexesFromTheTop()
        {
            Agent agent = new Agent();
            // An agent with no states reports Idle.
            Assert.Equal(State.Idle, agent.CurrentState);

            // Setting CurrentState pushes a state; index 0 is the top, so pushing Attacking,
            // Moving, Idle lists Idle, Moving, Attacking.
            agent.CurrentState = State.Attacking;
            agent.CurrentState = State.Moving;
            agent.CurrentState = State.Idle;
            Assert.Equal(State.Idle, agent.CurrentState);
            Assert.Equal(State.Moving, agent.States[1]);
            Assert.Equal(State.Attacking, agent.States[2]);
            Assert.Equal(new[] { State.Idle, State.Moving, State.Attacking }, agent.States.ToArray());
        }

        [Fact]
        public void SquadKeepsDuplicateAgentsAndLeavesTheLeaderOutOfItsAgents()
        {
            Squad squad = new Squad();
            Agent member = new Agent();
            Agent leader = new Agent();

            squad.AddAgent(member);
            // Adding the same agent twice keeps two entries.
            squad.AddAgent(member);
            // Setting the leader does not add it to Agents.
            squad.Leader = leader;

            Assert.Equal(new[] { member, member }, squad.Agents);
            Assert.DoesNotContain(leader, squad.Agents);
        }

        [Fact]
        public void TriggerFiresOnceWithCurrentWhenItEqualsConditionsThenDisablesItself()
        {
            // The first argument is the value Current must equal for the trigger to fire. The
            // trigger is enabled by hand before use, and each firing passes Current as the event
            // data.
            Trigger<int> trigger = new Trigger<int>(3, "Test trigger", null);
            trigger.Enabled = true;
            List<object> fired = new List<object>();
            trigger.Triggering += (sender, e) => fired.Add(e.Data);

            trigger.Current = 2;
            // 2 does not equal 3, so the update neither fires nor disables the trigger.
            trigger.Update(new GameTime());
            Assert.Empty(fired);
            Assert.False(trigger.Triggered);
            Assert.True(trigger.Enabled);

            trigger.Current = 3;
            trigger.Update(new GameTime());
            // On a match it fires once with 3, marks itself triggered and turns Enabled off, so
            // later updates do not fire it again.
            Assert.Equal(new object[] { 3 }, fired);
            Assert.True(trigger.Triggered);
            Assert.False(trigger.Enabled);

            // Before Current is set it is null, which does not equal the conditions.
            Trigger<string> named = new Trigger<string>("Test name", "Test trigger", null);
            named.Update(new GameTime());
            Assert.False(named.Triggered);
        }

        [Fact]
        public void SerializedAgentIsXnaContentAndReadsBackItsProperties()
        {
            Agent agent = new Agent { Name = "Test serialised", Health = 55, MovementSpeed = new Vector3(1, 2, 3) };
            string file = Path.Combine(Path.GetTempPath(), "tengine-" + Guid.NewGuid() + ".xml");
            try
            {
                agent.Serialize(file);
                XmlDocument document = new XmlDocument();
                document.Load(file);
                // The file uses the XNA content layout: an XnaContent root with an Asset element
                // whose Type attribute is the full type name.
                Assert.Equal("XnaContent", document.DocumentElement.Name);
                XmlElement asset = (XmlElement)document.DocumentElement.SelectSingleNode("Asset");
                Assert.Equal("Callavio.AI.Agent", asset.GetAttribute("Type"));

                Agent read = new Agent();
                // Deserialize fills the properties of an agent that already exists rather than
                // returning a new one.
                read.Deserialize(file);
                Assert.Equal("Test serialised", read.Name);
                Assert.Equal(55f, read.Health);
                Assert.Equal(new Vector3(1, 2, 3), read.MovementSpeed);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void GamePlayStateUpdatesOnlyEnabledParticleSystems()
        {
            Assert.NotNull(TheGame.Instance);
            ParticleSystem enabled = new ParticleSystem(10, new PointEmitter()) { ParticleEmissionRate = 1000, Enabled = true };
            // Without Enabled = true the system is left out of updates, so it stays without
            // particles.
            ParticleSystem disabled = new ParticleSystem(10, new PointEmitter()) { ParticleEmissionRate = 1000 };
            GameManager.Level.ParticleSystems.Add(enabled);
            GameManager.Level.ParticleSystems.Add(disabled);
            try
            {
                TimeSpan frame = TimeSpan.FromMilliseconds(10);
                // All four spans of the GameTime are 10 ms, and a new GamePlayGameState updates
                // the level's particle systems.
                new GamePlayGameState().Update(new GameTime(frame, frame, frame, frame));

                // 10 ms at 1000 a second fills the 10 slots.
                Assert.Equal(10, enabled.LivingParticles.Count);
                Assert.Empty(disabled.LivingParticles);
            }
            finally
            {
                GameManager.Level.ParticleSystems.Remove(enabled);
                GameManager.Level.ParticleSystems.Remove(disabled);
            }
        }

        [Fact]
        public void GamePlayStateDrawsOnlyVisibleAgents()
        {
            TestTrench game = TheGame.Instance;
            Camera camera = GameManager.Camera;
            Vector3 position = camera.Position;
            Vector3 direction = camera.TargetDirection;
            bool drawModels = GraphicsHelper.DrawModels;
            string folder = NewFolder();
            // Both models sit 20 units in front of a camera at the origin looking along -Z.
            File.WriteAllText(folder + "/shown.obj", "o shown\nv -1 -1 -20\nv 1 1 -20\n");
            File.WriteAllText(folder + "/hidden.obj", "o hidden\nv -1 -1 -20\nv 1 1 -20\n");
            // A ContentManager over the game's services loads the .obj files by path without
            // extension.
            ContentManager content = new ContentManager(game.Services);
            Agent shown = new Agent { Model = content.Load<Model>(folder + "/shown"), Visible = true };
            Agent hidden = new Agent { Model = content.Load<Model>(folder + "/hidden"), Visible = false };
            GameManager.AIManager.Agents.Add(shown);
            GameManager.AIManager.Agents.Add(hidden);
            try
            {
                camera.Position = Vector3.Zero;
                camera.LookAt(Vector3.Forward);
                // The camera is updated so the draw below uses the new position and direction.
                camera.Update(new GameTime());
                // Model drawing is switched on for this test, and the earlier value is restored in
                // finally.
                GraphicsHelper.DrawModels = true;

                new GamePlayGameState().Draw(new GameTime());

                // DrawCount counts how often a mesh was drawn: the visible agent's mesh once, the
                // hidden one never, though both are in front of the camera.
                Assert.Equal(1, shown.Model.Meshes[0].DrawCount);
                Assert.Equal(0, hidden.Model.Meshes[0].DrawCount);
            }
            finally
            {
                GameManager.AIManager.Agents.Remove(shown);
                GameManager.AIManager.Agents.Remove(hidden);
                GraphicsHelper.DrawModels = drawModels;
                camera.Position = position;
                camera.LookAt(position + direction);
                // Updated again so the camera's state matches the restored position and direction.
                camera.Update(new GameTime());
                Directory.Delete(folder, true);
            }
        }

        private static string NewFolder()
        {
            // Backslashes become forward slashes to match the "/" joins used with this folder, and
            // the "N" format gives 32 hex digits with no hyphens.
            string folder = Path.GetTempPath().Replace('\\', '/') + "tengine-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
