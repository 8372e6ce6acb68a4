/*
 * Runs the particle system, octree scene nodes, the camera and clipped model drawing against the
 * live game instance and its graphics device. Each test gets a fresh temporary folder, made in the
 * constructor and deleted in Dispose, where LoadModel writes .obj files from vertex lists and
 * loads them through a ContentManager, so mesh bounds come from exact points. Static state such as
 * global gravity, the game camera and the DrawModels flag is changed only inside try blocks that
 * put the old values back. Private fields are read by reflection to inspect quads and child nodes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Callavio.AI;
using Callavio.AI.Entities;
using Callavio.Engine;
using Callavio.Engine.SceneGraph;
using Callavio.ParticleSystems;
using Callavio.ParticleSystems.Emitters;
using Callavio.Physics;
using Callavio.Rendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Callavio.Tests
{
    public class SceneAndCameraTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the GUID gives every test its own folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "callavio-scene-" + Guid.NewGuid().ToString("N"));
        private readonly ContentManager content = new ContentManager(TheGame.Instance.Services);
        /// <summary>
        /// Counts the models loaded by this instance so that each .obj file gets a new name.
        /// </summary>
        private int models;

        public SceneAndCameraTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // The recursive delete removes the generated model files along with the folder.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ParticleUpdateAgesAndAcceleratesWithGravityThenMovesAndExpiresParticles()
        {
            Vector3 gravity = PhysicsManager.GlobalGravity;
            // Gravity is static, so it is set here and restored in finally to leave other tests
            // unaffected.
            PhysicsManager.GlobalGravity = new Vector3(0, -1, 0);
            try
            {
                PointEmitter emitter = new PointEmitter(new Vector3(1, 2, 3));
                emitter.MinimumDeathAge = emitter.MaximumDeathAge = 1000;
                emitter.MinimumSize = emitter.MaximumSize = 1;
                // One slot at 1000 particles a second gives exactly one particle per millisecond.
                ParticleSystem system = new ParticleSystem(1, emitter) { ParticleEmissionRate = 1000 };
                system.Update(Elapsed(1));
                // Age 2 after 1 + 2 ms means the particle emitted in the first update was not aged
                // in that update.
                system.Update(Elapsed(2));
                Particle particle = Assert.Single(system.LivingParticles);
                // Per ms: velocity 2 * (0, -1, 0), position (1, 2, 3) + 2 * (0, -2, 0); the acceleration stays as emitted.
                Assert.Equal(2, particle.Age);
                Assert.Equal(Vector3.Zero, particle.Acceleration);
                Assert.Equal(new Vector3(0, -2, 0), particle.Velocity);
                Assert.Equal(new Vector3(1, -2, 3), particle.Position);
                system.Update(Elapsed(999));
                // At age 1001 it is still alive, so the check against DeathAge sees the age from
                // before this update's aging.
                Assert.Equal(1001, Assert.Single(system.LivingParticles).Age);
                // Past its DeathAge of 1000 it goes now, and a new particle takes the free slot.
                system.Update(Elapsed(1));
                Assert.Equal(0, Assert.Single(system.LivingParticles).Age);
            }
            finally
            {
                PhysicsManager.GlobalGravity = gravity;
            }
        }

        [Fact]
        public void ParticleUpdateEmitsAtTheRateIntoTheFreeSlotsAndLoweringMaxParticlesDropsTheRest()
        {
            PointEmitter emitter = new PointEmitter(Vector3.Zero);
            emitter.MinimumDeathAge = emitter.MaximumDeathAge = 1000;
            ParticleSystem system = new ParticleSystem(10, emitter) { ParticleEmissionRate = 500 };
            // 2.5 due over 5 ms at 500 a second: 2 now, and the half carries to the next frame.
            system.Update(Elapsed(5));
            Assert.Equal(2, system.LivingParticles.Count);
            system.Update(Elapsed(1));
            Assert.Equal(3, system.LivingParticles.Count);
            // 50 due, and the 7 free slots take 7.
            system.Update(Elapsed(100));
            Assert.Equal(10, system.LivingParticles.Count);
            system.MaxParticles = 4;
            // Lowering MaxParticles removes living particles beyond the new limit at once, with no
            // update.
            Assert.Equal(4, system.LivingParticles.Count);
        }

        [Fact]
        public void ParticleUpdateBuildsAQuadFacingTheCameraForEachParticleAndDrawHandsThemToTheDevice()
        {
            PointEmitter emitter = new PointEmitter(new Vector3(1, 2, -10));
            emitter.MinimumDeathAge = emitter.MaximumDeathAge = 1000;
            ParticleSystem system = new ParticleSystem(3, emitter) { ParticleEmissionRate = 3000 };
            system.LoadGraphicsContent(true);
            // Three slots at 3000 a second fill every slot in one millisecond.
            system.Update(Elapsed(1));
            // The quads field is private, so reflection reads it; its origins must match the
            // living particles' positions in order.
            List<Quad> quads = (List<Quad>)typeof(ParticleSystem).GetField("quads", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system);
            Assert.Equal(system.LivingParticles.Select(p => p.Position), quads.Select(q => q.Origin));
            Vector3 toCamera = Vector3.Normalize(GraphicsHelper.ActiveCamera.Position - new Vector3(1, 2, -10));
            // Each quad must face the active camera, its normal the unit vector from the emitter
            // position to the camera.
            Assert.All(quads, q => TrenchTests.AssertNear(toCamera, q.Normal));
            int drawn = GraphicsHelper.GraphicsDevice.PrimitivesDrawn;
            system.Draw(new GameTime());
            // Two triangles a quad.
            Assert.Equal(drawn + 6, GraphicsHelper.GraphicsDevice.PrimitivesDrawn);
        }

        [Fact]
        public void SceneNodeInitializeMovesEntitiesIntoTheChildOfTheirOctant()
        {
            List<Agent> octants = OctantAgents();
            Agent middle = AgentWith(new[] { -Vector3.One, Vector3.One });
            // Two meshes in the (1, 1, 1) octant, and two in opposite octants.
            Agent pair = AgentWith(new[] { new Vector3(1.2f), new Vector3(1.4f) }, new[] { new Vector3(1.6f), new Vector3(1.8f) });
            Agent split = AgentWith(new[] { new Vector3(-1.2f), new Vector3(-1.4f) }, new[] { new Vector3(1.2f), new Vector3(1.4f) });
            SceneNode root = new SceneNode(octants.Concat(new[] { middle, pair, split }));
            // The eight octant agents and pair go to children, while middle and split stay in the
            // root in the order given.
            root.Initialize();
            // No child wholly holds the middle entity or both meshes of the split one, so they stay in the node.
            Assert.Equal(new PhysicalEntity[] { middle, split }, root.Entities);
            List<SceneNode> children = Children(root);
            Assert.Equal(8, children.Count);
            // Each of the others is held once.
            IEnumerable<PhysicalEntity> held = children.SelectMany(child => child.Entities);
            // Eight octant agents plus pair make nine, so no entity is held twice or lost.
            Assert.Equal(9, held.Count());
            Assert.All(octants.Concat(new[] { pair }), entity => Assert.Contains(entity, held));
        }

        [Fact]
        public void SceneNodeInitializeSplitsMoreThanEightEntitiesClusteredInOneOctant()
        {
            // All inside the unit cube, which the bounds used to take in, so this recursed without end.
            List<Agent> cluster = Octants().Select(s => AgentWith(new[] { new Vector3(0.5f) + s * 0.3f })).ToList();
            // This agent sits at 0.25 on each axis, in the same octant as the other eight, whose
            // points lie at 0.5 +- 0.3.
            cluster.Add(AgentWith(new[] { new Vector3(0.25f) }));
            SceneNode root = new SceneNode(cluster);
            root.Initialize();
            Assert.Empty(root.Entities);
            // The root keeps no entity and still creates eight children.
            Assert.Equal(8, Children(root).Count);
        }

        [Fact]
        public void SceneNodeDrawSkipsChildrenOutsideTheCameraFrustum()
        {
            List<Agent> entities = OctantAgents();
            // This mesh spans z from -0.5 to -1, in front of the camera.
            entities.Add(AgentWith(new[] { new Vector3(0.5f, 0.5f, -0.5f), new Vector3(1, 1, -1) }));
            SceneNode root = new SceneNode(entities);
            root.Initialize();
            // Near plane at z = -0.5: every child with z > 0 lies behind it.
            Camera camera = new Camera(TheGame.Instance);
            camera.Position = new Vector3(0, 0, 0.5f);
            camera.LookAt(new Vector3(0, 0, -10));
            camera.Zoom(MathHelper.PiOver2);
            WithCamera(camera, () => root.Draw(new GameTime()));
            // Only the first mesh is checked: drawn once when its sphere centre has z < 0, and not
            // at all otherwise.
            Assert.All(entities, e => Assert.Equal(e.Model.Meshes[0].BoundingSphere.Center.Z < 0 ? 1 : 0, e.Model.Meshes[0].DrawCount));
        }

        [Fact]
        public void CameraLooksAtYawsPitchesAndMovesKeepingItsView()
        {
            Camera camera = new Camera(TheGame.Instance);
            camera.RotateYaw(MathHelper.PiOver2);
            // A quarter turn about the up axis takes Forward (0, 0, -1) to the left.
            TrenchTests.AssertNear(new Vector3(-1, 0, 0), camera.TargetDirection);
            camera.Position = new Vector3(5, 0, 0);
            // Moving the camera does not change where it looks.
            TrenchTests.AssertNear(new Vector3(-1, 0, 0), camera.TargetDirection);
            // Looking from (5,0,0) at (5,0,-1) resets the direction to (0,0,-1) before the pitch
            // is applied.
            camera.LookAt(new Vector3(5, 0, -1));
            camera.RotatePitch(MathHelper.ToRadians(30));
            // (0, sin 30, -cos 30)
            TrenchTests.AssertNear(new Vector3(0, 0.5f, -0.8660254f), camera.TargetDirection);
            Assert.Equal(Math.PI / 6, camera.Pitch, 4);
            camera.MoveAndRotate(new Vector3(1, 2, 3), new Vector3(1, 2, 3));
            // The position moves by (1,2,3) from (5,0,0); the asserts expect the direction to stay
            // as it was.
            Assert.Equal(new Vector3(6, 2, 3), camera.Position);
            TrenchTests.AssertNear(new Vector3(0, 0.5f, -0.8660254f), camera.TargetDirection);
        }

        [Fact]
        public void DrawClippedModelDrawsOnlyMeshesInTheFrustumAndNothingWhenModelsAreOff()
        {
            Model model = LoadModel(new[] { new Vector3(0, 0, -10) }, new[] { new Vector3(0, 0, 10) });
            Camera camera = new Camera(TheGame.Instance);
            WithCamera(camera, () =>
            {
                // The default camera's frustum must take in the mesh at z = -10 and leave out the
                // one at z = +10.
                GraphicsHelper.DrawClippedModel(model);
                GraphicsHelper.DrawModels = false;
                GraphicsHelper.DrawClippedModel(model);
            });
            // Draw counts of 1 and 0 also show that the second call, with DrawModels off, drew
            // nothing.
            Assert.Equal(new[] { 1, 0 }, model.Meshes.Select(m => m.DrawCount));
        }

        private static GameTime Elapsed(double milliseconds)
        {
            TimeSpan elapsed = TimeSpan.FromMilliseconds(milliseconds);
            // GameTime gets the same span for total and elapsed, real and game time, so each
            // update sees exactly this many milliseconds.
            return new GameTime(elapsed, elapsed, elapsed, elapsed);
        }

        private static IEnumerable<Vector3> Octants()
        {
            // The eight sign vectors (+-1, +-1, +-1), with x varying slowest.
            return from x in new[] { -1, 1 } from y in new[] { -1, 1 } from z in new[] { -1, 1 } select new Vector3(x, y, z);
        }

        // One entity in each octant, its mesh from (1, 1, 1) to (2, 2, 2) mirrored there.
        private List<Agent> OctantAgents()
        {
            return Octants().Select(s => AgentWith(new[] { s, s * 2 })).ToList();
        }

        private static List<SceneNode> Children(SceneNode node)
        {
            // nonEmpty is private and may be null when no child was made; null reads as an empty
            // list.
            FieldInfo field = typeof(SceneNode).GetField("nonEmpty", BindingFlags.NonPublic | BindingFlags.Instance);
            return (List<SceneNode>)field.GetValue(node) ?? new List<SceneNode>();
        }

        private static void WithCamera(Camera camera, Action draw)
        {
            Camera active = GraphicsHelper.ActiveCamera;
            bool drawModels = GraphicsHelper.DrawModels;
            // The camera is updated once before use, and the old camera and DrawModels flag come
            // back in finally even if draw throws.
            camera.Update(new GameTime());
            GameManager.Camera = camera;
            GraphicsHelper.DrawModels = true;
            try
            {
                draw();
            }
            finally
            {
                GameManager.Camera = active;
                GraphicsHelper.DrawModels = drawModels;
            }
        }

        private Agent AgentWith(params Vector3[][] meshes)
        {
            return new Agent { Model = LoadModel(meshes) };
        }

        // Writes an .obj file with one mesh per list of vertices and loads it.
        private Model LoadModel(params Vector3[][] meshes)
        {
            string name = Path.Combine(folder, "model" + models++);
            // Each mesh becomes an "o meshN" line and one "v x y z" line per vertex; the invariant
            // culture keeps the decimal point a period in any locale.
            IEnumerable<string> lines = meshes.SelectMany((mesh, i) => new[] { "o mesh" + i }.Concat(
                mesh.Select(v => string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}", v.X, v.Y, v.Z))));
            File.WriteAllLines(name + ".obj", lines);
            return content.Load<Model>(name);
        }
    }
}
