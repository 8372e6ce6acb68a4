/*
 * Gives an entity a body: a model, health and mass, plus XNA's IDrawable pair of Visible and
 * DrawOrder with their change events. Draw hands the model to GraphicsHelper, which draws only the
 * meshes that intersect the active camera's frustum, and draws nothing while model drawing is
 * switched off.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Callavio.Engine;

namespace Callavio.AI.Entities
{
    /// <summary>
    /// An entity that has a body in the world: a model, health and mass.
    /// </summary>
    public abstract class PhysicalEntity : Entity, IDrawable
    {
        private Model model;
        private float health;
        private float mass;
        /// <summary>
        /// Starts false, and drawOrder starts at 0, until a caller sets them.
        /// </summary>
        private bool visible;
        private int drawOrder;

        protected PhysicalEntity(string name, Game game)
            : base(name, game)
        {
        }

        /// <summary>
        /// Loaded content, so it is not written by Entity.Serialize.
        /// </summary>
        [XmlIgnore]
        public Model Model
        {
            get { return model; }
            set { model = value; }
        }

        public float Health
        {
            get { return health; }
            set { health = value; }
        }

        public float Mass
        {
            get { return mass; }
            set { mass = value; }
        }

        public event EventHandler VisibleChanged;

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                // Raised on every assignment, even one that leaves the value unchanged;
                // DrawOrderChanged behaves the same way.
                if (VisibleChanged != null)
                {
                    VisibleChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler DrawOrderChanged;

        public int DrawOrder
        {
            get { return drawOrder; }
            set
            {
                drawOrder = value;
                if (DrawOrderChanged != null)
                {
                    DrawOrderChanged(this, EventArgs.Empty);
                }
            }
        }

        public virtual void Draw(GameTime gameTime)
        {
            GraphicsHelper.DrawClippedModel(model);
        }
    }
}
