/*
 * Drives a first-person camera from keyboard and mouse input and applies accumulated external
 * forces to it. Initialize adds gravity to a shared force list and binds keys and mouse callbacks
 * that only set or clear flags and scale MovementSpeed. Update then reads those flags each frame,
 * rotates the active camera, builds a movement vector and moves the camera. Nearly all state is
 * static, so every Player instance shares the same flags, directions, forces and zoom values.
 */
using Callavio.Engine;
using Callavio.Engine.Plugins;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Callavio.AI.Entities;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Callavio.Player
{
    [global::System.Serializable()]
    public class Player : Character
    {
        /// <summary>
        /// Returns the live static list, so adding to it changes the forces on every Player; each
        /// entry is integrated as an acceleration.
        /// </summary>
        public static List<Vector3> ActingForces
        {
            [DebuggerStepThrough]
            get { return Player.actingForces; }
        }

        /// <summary>
        /// Set at the start of Update so that CalculateForcedVelocity can label its debug output
        /// with the game time.
        /// </summary>
        private GameTime gt;

        /// <summary>
        /// This value is accumulated and never reset, so a constant force makes it grow every
        /// frame; under gravity alone it is about (0, -9.8t, 0) after t seconds.
        /// </summary>
        private static Vector3 forcedVelocity = Vector3.Zero;
        protected void CalculateForcedVelocity()
        {   
            // Each force times the frame's seconds is added as a velocity change, so seconds must
            // be set first, as Update does. For example, gravity over a 0.016 s frame adds (0,
            // -0.1568, 0).
            foreach (Vector3 actingForce in actingForces)
                forcedVelocity += actingForce * seconds;
            Debug.WriteLine(forcedVelocity, "Forces acting upon player at time " + gt.TotalGameTime.ToString());
        }

        private static Vector3 gravitationalVelocity = Vector3.Zero;
        protected void CalculateGravitationalVelocity()
        {
        }

        private static List<Vector3> actingForces = new List<Vector3>();

        /// <summary>
        /// Stores the name in the application settings, then adds itself to the game's components
        /// so the framework calls its Initialize and Update.
        /// </summary>
        public Player(string name, Game game)
            : base(name, game)
        {
            Callavio.Properties.Settings.Default.PlayerName = name;

            game.Components.Add(this);
            Enabled = true;
        }

        public Player(Game game)
            : this(String.Empty, game)
        {

        }

        public override void Initialize()
        {
            upDir = Vector3.Up;
            // The list is static and shared by every Player, so gravity is added only once.
            Vector3 gravity = new Vector3(0f, -9.8f, 0f);
            if (!actingForces.Contains(gravity))
                actingForces.Add(gravity);
            ExternalForcesEnabled = Properties.Settings.Default.ExternalForcesEnabled;
            Mass = 100f;

            // Each binding pairs a press callback with a release callback; movement keys set a
            // flag on press and clear it on release, and Update acts on the flags.
            InputHandler.RegisterKey(Keys.W, MoveForward, StopMovingForward);
            InputHandler.RegisterKey(Keys.S, MoveBackwards, StopMovingBackwards);
            InputHandler.RegisterKey(Keys.A, StrafeLeft, StopStrafingLeft);
            InputHandler.RegisterKey(Keys.D, StrafeRight, StopStrafingRight);
            InputHandler.RegisterKey(Keys.Up, LookUp, StopLookingUp);
            InputHandler.RegisterKey(Keys.Down, LookDown, StopLookingDown);
            InputHandler.RegisterKey(Keys.Left, LookLeft, StopLookingLeft);
            InputHandler.RegisterKey(Keys.Right, LookRight, StopLookingRight);
            // Z zooms to 5 degrees and cuts speed to a tenth, and release restores 45 degrees and
            // multiplies by 10. The two handlers must stay exact inverses, or the speed drifts
            // with every press.
            InputHandler.RegisterKey(Keys.Z, new KeyEventHandler(delegate
            {
                GraphicsHelper.ActiveCamera.Zoom(MathHelper.ToRadians(5));
                MovementSpeed /= 10;
            }), new KeyEventHandler(delegate
            {
                GraphicsHelper.ActiveCamera.Zoom(MathHelper.ToRadians(45));
                MovementSpeed *= 10;
            }));

            // X widens the zoom to 90 degrees while held and returns it to 45 degrees on release.
            InputHandler.RegisterKey(Keys.X, delegate 
            { 
                GraphicsHelper.ActiveCamera.Zoom(MathHelper.ToRadians(90)); 
            },
            delegate 
            { 
                GraphicsHelper.ActiveCamera.Zoom(MathHelper.ToRadians(45)); 
            }
            );

            // Q and E set the vertical movement flags, which Update turns into movement along
            // upDir.
            InputHandler.RegisterKey(Keys.Q, delegate
            {
                up = true;
            }, delegate
            {
                up = false;
            });

            InputHandler.RegisterKey(Keys.E, delegate
            {
                down = true;
            }, delegate { down = false; });

            // These modifiers compose multiplicatively and undo themselves on release; holding
            // Shift and Ctrl together gives × 2 ÷ 2, so the speed is unchanged.
            InputHandler.RegisterKey(Keys.LeftShift, delegate { MovementSpeed *= 2; }, delegate { MovementSpeed /= 2; });
            InputHandler.RegisterKey(Keys.LeftControl, delegate { MovementSpeed /= 2; }, delegate { MovementSpeed *= 2; });
            InputHandler.RegisterKey(Keys.LeftAlt, delegate { MovementSpeed /= 100; }, delegate { MovementSpeed *= 100; });

            // Mouse position is relative, from -1 to 1 with 0 as the centre. Movement only sets
            // the look flags; the centred callbacks clear them.
            InputHandler.RegisterMouseMovedX(delegate
            {
                // Only the sign of the mouse offset is read here; Update applies its size through
                // RelativeMousePositionX and RelativeMousePositionY.
                if (InputHandler.MousePosition.X > 0f)
                    lookRight = true;
                else if (InputHandler.MousePosition.X < 0f)
                    lookLeft = true;
            });
            InputHandler.RegisterMouseXCentered(delegate
            {
                lookLeft = lookRight = false;
            });
            InputHandler.RegisterMouseMovedY(delegate
            {
                if (InputHandler.MousePosition.Y > 0f)
                    lookDown = true;
                else if (InputHandler.MousePosition.Y < 0f)
                    lookUp = true;
            });
            InputHandler.RegisterMouseYCentered(delegate
            {
                lookUp = lookDown = false;
            });
            
            base.Initialize();
        }

        /// <summary>
        /// Static, so these are shared by all Player instances rather than stored per player.
        /// </summary>
        private static float seconds;
        private static bool left;
        private static bool right;
        private static bool forwards;
        private static bool backwards;
        private static bool up;
        private static bool down;
        private static bool lookUp;
        private static bool lookDown;
        private static bool lookLeft;
        private static bool lookRight;
        private static Vector3 upDir;
        private static Vector3 forwardDir;
        private static Vector3 rightDir;
        private static Vector3 movementDirection;
        private static double angularVelocity;
        [DebuggerStepThrough]
        public void StrafeLeft()
        {
            left = true;
        }
        [DebuggerStepThrough]
        public void StopStrafingLeft()
        {
            left = false;
        }
        [DebuggerStepThrough]
        public void StrafeRight()
        {
            right = true;
        }
        [DebuggerStepThrough]
        public void StopStrafingRight()
        {
            right = false;
        }
        [DebuggerStepThrough]
        public void MoveForward()
        {
            forwards = true;
        }
        [DebuggerStepThrough]
        public void StopMovingForward()
        {
            forwards = false;
        }
        [DebuggerStepThrough]
        public void MoveBackwards()
        {
            backwards = true;
        }
        [DebuggerStepThrough]
        public void StopMovingBackwards()
        {
            backwards = false;
        }
        [DebuggerStepThrough]
        public void LookUp()
        {
            lookUp = true;
        }
        [DebuggerStepThrough]
        public void StopLookingUp()
        {
            lookUp = false;
        }
        [DebuggerStepThrough]
        public void LookDown()
        {
            lookDown = true;
        }
        [DebuggerStepThrough]
        public void StopLookingDown()
        {
            lookDown = false;
        }
        [DebuggerStepThrough]
        public void LookLeft()
        {
            lookLeft = true;
        }
        [DebuggerStepThrough]
        public void StopLookingLeft()
        {
            lookLeft = false;
        }
        [DebuggerStepThrough]
        public void LookRight()
        {
            lookRight = true;
        }
        [DebuggerStepThrough]
        public void StopLookingRight()
        {
            lookRight = false;
        }
        /// <summary>
        /// Gets the player's mouse zoom factor, used to calculate the player's look velocity for a given movement of the mouse.
        /// </summary>
        public static double ZoomMouse
        {
            get { return zoomMouse; }
        }
        /// <summary>
        /// Gets/sets whether gravity, drag and other external forces have influence upon the player's motion.
        /// </summary>
        public static bool ExternalForcesEnabled
        {
            get { return externalForcesEnabled; }
            set { externalForcesEnabled = value; }
        }
        public override void Update(GameTime gameTime)
        {
            gt = gameTime;

            if (InputHandler.MousePosition != Vector2.Zero)
            {
                // The rotation scales with elapsed milliseconds times zoomMouse. For example, 16
                // ms with zoomMouse 1 and a relative X of 0.5 gives 8 degrees of yaw, converted to
                // radians. Both yaw branches use the same expression, so the sign of the mouse
                // offset sets the direction and the flags only gate whether the camera turns.
                angularVelocity = gameTime.ElapsedRealTime.TotalMilliseconds * zoomMouse;

                if (lookLeft)
                    GraphicsHelper.ActiveCamera.RotateYaw((float)(-GraphicsHelper.ToRadians(angularVelocity * InputHandler.RelativeMousePositionX)));
                else if (lookRight)
                    GraphicsHelper.ActiveCamera.RotateYaw((float)(-GraphicsHelper.ToRadians(angularVelocity * InputHandler.RelativeMousePositionX)));
                // forwardDir is refreshed only here, after yaw and before pitch. It keeps its last
                // value while the mouse is centred and is the zero vector before any mouse
                // movement.
                forwardDir = GraphicsHelper.ActiveCamera.TargetDirection;
                // Pitch is applied only while the view direction is more than about 0.26 degrees
                // (acos 0.99999) from straight up or down, so the view never reaches vertical. At
                // vertical, the cross product used for strafing would be zero.
                if (lookUp && Vector3.Dot(GraphicsHelper.ActiveCamera.TargetDirection, upDir) < 0.99999)
                    GraphicsHelper.ActiveCamera.RotatePitch((float)(-GraphicsHelper.ToRadians(angularVelocity * InputHandler.RelativeMousePositionY)));
                else if (lookDown && Vector3.Dot(GraphicsHelper.ActiveCamera.TargetDirection, upDir) > -0.99999)
                    GraphicsHelper.ActiveCamera.RotatePitch((float)(-GraphicsHelper.ToRadians(angularVelocity * InputHandler.RelativeMousePositionY)));
            }
            // The vector is rebuilt from the flags each frame, so opposite keys held together
            // cancel out.
            movementDirection = Vector3.Zero;
            if (left)
            {
                // TargetDirection × up gives the right-hand direction; for a view of (0,0,-1) and
                // up (0,1,0) it is (1,0,0).
                rightDir = Vector3.Cross(GraphicsHelper.ActiveCamera.TargetDirection, upDir);
                movementDirection -= rightDir;
            }
            if (right)
            {
                rightDir = Vector3.Cross(GraphicsHelper.ActiveCamera.TargetDirection, upDir);
                movementDirection += rightDir;
            }
            if (forwards)
            {
                movementDirection += forwardDir;
            }
            if (backwards)
            {
                movementDirection -= forwardDir;
            }
            if (up)
            {
                movementDirection += upDir;
            }
            if (down)
            {
                movementDirection -= upDir;
            }
            // The zero check skips normalizing a zero vector. After normalizing, the length is
            // MovementSpeed times the elapsed seconds, so diagonal input is no faster; a speed of
            // 10 over 0.02 s moves 0.2 units.
            if (movementDirection != Vector3.Zero)
            {
                movementDirection.Normalize();
                movementDirection = Vector3.Multiply(movementDirection, MovementSpeed * (float)gameTime.ElapsedRealTime.TotalSeconds);
            }
            if (externalForcesEnabled)
            {
                // Forces use ElapsedGameTime, while input movement uses ElapsedRealTime.
                seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
                CalculateForcedVelocity();
                CalculateGravitationalVelocity();
                Debug.WriteLine(forcedVelocity * seconds, "Forced velocity");
                // Velocity times seconds is a displacement, added on top of this frame's input
                // movement.
                movementDirection += forcedVelocity * seconds;
                Debug.WriteLine(gravitationalVelocity * seconds, "Gravitational velocity");
                movementDirection += gravitationalVelocity * seconds;
            }
            GraphicsHelper.ActiveCamera.MoveAndRotate(movementDirection, movementDirection);

            Game.Window.Title = "FPS: " + FpsCounter.Fps.ToString() + " Position: " + GraphicsHelper.ActiveCamera.Position.ToString() + " Orientation: " + forwardDir.ToString() + " Pitch: " + GraphicsHelper.ToDegrees(GraphicsHelper.ActiveCamera.Pitch) + " Game time: " + gameTime.TotalGameTime.ToString();
            base.Update(gameTime);
        }
        /// <summary>
        /// zoomMouse is kept equal to zoomFactor × mouseSensitivity by both setters; the defaults
        /// give 1.
        /// </summary>
        private static double zoomMouse = 1;
        private static bool externalForcesEnabled = true;
        private static double zoomFactor = 1;
        /// <summary>
        /// Gets/sets the player's zoom factor.
        /// </summary>
        public static double ZoomFactor
        {
            [DebuggerStepThrough]
            get
            {
                return zoomFactor;
            }
            [DebuggerStepThrough]
            set
            {
                zoomFactor = value;
                // For example, a ZoomFactor of 0.5 with a MouseSensitivity of 2 gives zoomMouse 1.
                zoomMouse = zoomFactor * mouseSensitivity;
            }
        }
        private static double mouseSensitivity = 1;
        /// <summary>
        /// Gets/sets the mouse sensitivity, influencing how the mouse movements get handled.
        /// </summary>
        public static double MouseSensitivity
        {
            [DebuggerStepThrough]
            get
            {
                return mouseSensitivity;
            }
            [DebuggerStepThrough]
            set
            {
                mouseSensitivity = value;
                zoomMouse = zoomFactor * mouseSensitivity;
            }
        }
    }
}
