/*
 * Logical entity holding a bounding sphere and a mass, given either as centre plus radius or as a
 * ready-made sphere.
 */
using Microsoft.Xna.Framework;

namespace Callavio.AI.Entities
{
    public class GravitationalAttractor : LogicalEntity
    {
        /// <summary>
        /// The sphere is read-only after construction, while Mass has a setter and can change at
        /// any time.
        /// </summary>
        private BoundingSphere sphere;
        private float mass;

        public GravitationalAttractor(Vector3 position, float radius, float mass, string name, Game game)
            : base(name, game)
        {
            sphere = new BoundingSphere(position, radius);
            this.mass = mass;
        }

        public GravitationalAttractor(BoundingSphere sphere, float mass, string name, Game game)
            : base(name, game)
        {
            this.sphere = sphere;
            this.mass = mass;
        }

        public BoundingSphere Sphere
        {
            get { return sphere; }
        }

        public float Mass
        {
            get { return mass; }
            set { mass = value; }
        }
    }
}
