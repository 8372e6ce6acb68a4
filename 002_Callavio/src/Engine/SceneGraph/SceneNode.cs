namespace Callavio.Engine.SceneGraph
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using Callavio.AI.Entities;

    /// <summary>
    /// Represents a node on a scene graph.
    /// </summary>
    [Serializable]
    public class SceneNode : IDrawable, IGameComponent
    {
        public List<PhysicalEntity> Entities
        {
            get { return entities; }
        }

        #region Variables and constructors

        /// <summary>
        /// The child nodes of this node.
        /// </summary>
        private SceneNode[] nodes;

        /// <summary>
        /// The model-local bounds of this node.
        /// </summary>
        private BoundingBox bounds;

        /// <summary>
        /// The entities that are stored within this node.
        /// </summary>
        private List<PhysicalEntity> entities;

        /// <summary>
        /// Initializes a new instance of the <see cref="SceneNode"/> class.
        /// </summary>
        public SceneNode()
            : this(null)
        {
        }

        /// <summary>
        /// The list of children with nonzero elements.
        /// This makes for easy comparisons in ParentOf methods.
        /// </summary>
        private List<SceneNode> nonEmpty = new List<SceneNode>(8);

        /// <summary>
        /// Initializes a new instance of the <see cref="SceneNode"/> class.
        /// </summary>
        /// <param name="models"></param>
        public SceneNode(IEnumerable<PhysicalEntity> models)
        {
            if (models != null)
            {
                entities = new List<PhysicalEntity>(models);
            }
            else
            {
                entities = new List<PhysicalEntity>();
            }
        }

        #endregion Variables and constructors

        #region Subdivide

        /// <summary>
        /// Subdivide the bounded region defined in the current node.
        /// </summary>
        public void Subdivide()
        {
            // A node that already has children is never subdivided again.
            if (nodes != null)
            {
                return;
            }

            // A node holding MaxModelsPerNode entities or fewer stays a leaf.
            if (entities.Count <= SceneGraph.MaxModelsPerNode)
            {
                this.CleanUpEmptyNodes();
                return;
            }

            // First of all, initialize the subdivisions.
            nodes = new SceneNode[8];
            for (int i = 0; i < 8; i++)
            {
                nodes[i] = new SceneNode();
            }

            // Make the bounding boxes.
            Vector3 centrePoint = (this.bounds.Max + this.bounds.Min) / 2.0f;
            Vector3[] corners = this.bounds.GetCorners();
            for (int j = 0; j < 8; j++)
            {
                // Each child spans from the centre of this node to one corner of its box.
                nodes[j].bounds = new BoundingBox(Vector3.Min(centrePoint, corners[j]), Vector3.Max(centrePoint, corners[j]));
            }

            // Assign models to containing subdivisions.
            foreach (PhysicalEntity ent in new List<PhysicalEntity>(entities))
            {
                for (int j = 0; j < nodes.Length; j++)
                {
                    // Only a full containment of every mesh's sphere moves the entity, once. An
                    // entity that no child fully contains stays in this node.
                    bool contains = ent.Model.Meshes.Count > 0;
                    foreach (ModelMesh mesh in ent.Model.Meshes)
                    {
                        contains &= nodes[j].bounds.Contains(mesh.BoundingSphere) == ContainmentType.Contains;
                    }
                    if (contains)
                    {
                        this.TransferOwnership(nodes[j], ent);
                        break;
                    }
                }
            }

            // This must run before the recursion, because only the children it keeps in nonEmpty
            // get subdivided further.
            CleanUpEmptyNodes();

            // If some nodes are nonempty, recurse.
            if (this.nonEmpty != null && this.nonEmpty.Count > 0)
            {
                foreach (SceneNode node in this.nonEmpty)
                {
                    // Initialize recomputes the child's bounds from its own entities and then
                    // subdivides it if it is over the limit.
                    node.Initialize();
                }
            }
        }

        /// <summary>
        /// Cleans up the empty children of this node.
        /// </summary>
        private void CleanUpEmptyNodes()
        {
            // On a leaf there are no children to clean, so nonEmpty stays as it is.
            if (nodes == null)
            {
                return;
            }

            for (int i = 0; i < 8; i++)
            {
                if (nodes[i].entities.Count == 0)
                {
                    // An empty child is dropped from the array and never drawn.
                    nodes[i] = null;
                }
                else
                {
                    this.nonEmpty.Add(nodes[i]);
                }
            }

            this.nonEmpty.TrimExcess();

            // If there are no non-empty nodes, set the children to null.
            if (this.nonEmpty.Count == 0)
            {
                // With no children left, nonEmpty becomes null. Draw checks for that before
                // visiting children.
                nodes = null;
                this.nonEmpty = null;
            }
        }

        #endregion Subdivide

        #region Draw

        /// <summary>
        /// Renders the scene node. The rendering itself is very system specific.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Draw(GameTime gameTime)
        {
            // This node's own entities are always drawn. Culling applies only to child nodes.
            GraphicsHelper.DrawClippedModel(entities);
            if (nonEmpty != null)
            {
                foreach (SceneNode child in this.nonEmpty)
                {
                    // A child whose bounds miss the camera frustum is skipped together with its
                    // whole subtree.
                    if (GraphicsHelper.ActiveCamera.Frustrum.Intersects(child.bounds))
                    {
                        child.Draw(gameTime);
                    }
                }
            }
        }

        #endregion Draw

        private void TransferOwnership(SceneNode node, PhysicalEntity ent)
        {
            node.entities.Add(ent);
            this.entities.Remove(ent);
        }

        #region IDrawable implementation

        /// <summary>
        /// Occurs when the DrawOrder property changes.
        /// </summary>
        public event EventHandler DrawOrderChanged;

        public int DrawOrder
        {
            get
            {
                return drawOrder;
            }
            set
            {
                drawOrder = value;
                if (this.DrawOrderChanged != null)
                {
                    this.DrawOrderChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the Visible property changes. 
        /// </summary>
        public event EventHandler VisibleChanged;

        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
                if (this.VisibleChanged != null)
                {
                    this.VisibleChanged(this, EventArgs.Empty);
                }
            }
        }

        #endregion IDrawable implementation

        #region Initialize

        /// <summary>
        /// Initialize the scene node. Primarily used for subdivision, this method should only be
        /// called when all models are added to the scene graph.
        /// </summary>
        public void Initialize()
        {
            // The bounds are those of the entities' meshes; a node with no entities keeps the unit
            // cube around the origin.
            BoundingBox b = new BoundingBox(-Vector3.One, Vector3.One);
            bool seeded = false;
            if (entities != null)
            {
                foreach (PhysicalEntity ent in entities)
                {
                    foreach (ModelMesh mesh in ent.Model.Meshes)
                    {
                        BoundingBox meshBounds = BoundingBox.CreateFromSphere(mesh.BoundingSphere);
                        BoundingBox merged;
                        BoundingBox.CreateMerged(ref b, ref meshBounds, out merged);
                        b = seeded ? merged : meshBounds;
                        seeded = true;
                    }
                }
            }
            else
            {
                entities = new List<PhysicalEntity>();
            }

            this.bounds = b;

            // A node with no entities keeps the unit-cube bounds and is not subdivided.
            if (entities.Count != 0)
            {
                Subdivide();
            }
        }

        #endregion Initialize

        private int drawOrder;
        private bool visible;
    }
}
