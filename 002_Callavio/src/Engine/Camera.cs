/*
 * Keeps the camera as two points, a position and a target it looks at, and derives view,
 * projection and frustum matrices from them. Moves, rotations and zoom change only the points and
 * the field of view. The matrices are rebuilt in the constructor and in Update, so a change shows
 * in View, Projection and Frustrum only after the next update. Models are culled against Frustrum,
 * and particle quads are drawn with View and Projection.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Callavio.Engine
{
    /// <summary>
    /// A camera at a position looking at a target point, with a perspective projection.
    /// </summary>
    public class Camera : GameComponent
    {
        private Vector3 position = Vector3.Zero;
        private Vector3 target = Vector3.Forward;
        private float fieldOfView = MathHelper.PiOver4;
        private Matrix view;
        private Matrix projection;
        private BoundingFrustum frustrum;

        public Camera(Game game)
            : base(game)
        {
            UpdateMatrices();
        }

        /// <summary>
        /// Setting the position keeps the direction the camera looks in.
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
            set
            {
                // The target moves by the same offset, so the view direction is kept; e.g.
                // position (0,0,0) and target (0,0,-1) moved to (5,0,0) give target (5,0,-1).
                target += value - position;
                position = value;
            }
        }

        public Vector3 TargetDirection
        {
            get { return Vector3.Normalize(target - position); }
        }

        /// <summary>
        /// The angle of the view above the horizontal, in radians.
        /// </summary>
        public float Pitch
        {
            // Rounding can push the normalised Y just past 1 or -1, where Asin returns NaN, so it
            // is clamped first.
            get { return (float)Math.Asin(MathHelper.Clamp(TargetDirection.Y, -1f, 1f)); }
        }

        public Matrix View
        {
            get { return view; }
        }

        public Matrix Projection
        {
            get { return projection; }
        }

        public BoundingFrustum Frustrum
        {
            get { return frustrum; }
        }

        public void LookAt(Vector3 target)
        {
            this.target = target;
        }

        public void RotateYaw(float angle)
        {
            Rotate(Vector3.Up, angle);
        }

        public void RotatePitch(float angle)
        {
            // The cross product with Up is the camera's horizontal right axis; a positive angle
            // tilts the view up, e.g. looking along (0,0,-1) gives axis (1,0,0).
            Rotate(Vector3.Normalize(Vector3.Cross(target - position, Vector3.Up)), angle);
        }

        private void Rotate(Vector3 axis, float angle)
        {
            // Only the offset from position to target is rotated, so the position stays put and
            // the distance to the target is kept.
            target = position + Vector3.Transform(target - position, Matrix.CreateFromAxisAngle(axis, angle));
        }

        public void MoveAndRotate(Vector3 positionOffset, Vector3 targetOffset)
        {
            position += positionOffset;
            // Unlike the Position setter, the target moves by its own offset, so unequal offsets
            // also turn the view.
            target += targetOffset;
        }

        /// <summary>
        /// Sets the field of view of the projection, in radians.
        /// </summary>
        public void Zoom(float fieldOfView)
        {
            this.fieldOfView = fieldOfView;
        }

        public override void Update(GameTime gameTime)
        {
            UpdateMatrices();
            base.Update(gameTime);
        }

        private void UpdateMatrices()
        {
            // 4:3 is used while GraphicsHelper has no device.
            float aspectRatio = 4f / 3f;
            if (GraphicsHelper.GraphicsDevice != null)
            {
                Viewport viewport = GraphicsHelper.GraphicsDevice.Viewport;
                aspectRatio = (float)viewport.Width / viewport.Height;
            }
            view = Matrix.CreateLookAt(position, target, Vector3.Up);
            // Near plane 1 and far plane 10000; anything outside that range is clipped and lies
            // outside Frustrum.
            projection = Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, 1f, 10000f);
            frustrum = new BoundingFrustum(view * projection);
        }
    }
}
