// Stand-in for the XNA Framework's models, which no package registry serves for this platform
// (net48 on Mono). A model is a list of named meshes, each with the bounding sphere of its
// vertices, as read by the ContentManager from a placeholder model file. 3D drawing is accepted
// and not rasterised: the renderer is not rebuilt.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public class ModelMesh
    {
        internal ModelMesh(string name, BoundingSphere boundingSphere)
        {
            Name = name;
            BoundingSphere = boundingSphere;
        }

        public string Name { get; private set; }
        public BoundingSphere BoundingSphere { get; private set; }

        // Nothing is rasterised, so the count of draws is what drawing leaves behind.
        public int DrawCount { get; private set; }

        public void Draw()
        {
            DrawCount++;
        }
    }

    public sealed class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> meshes)
            : base(meshes)
        {
        }
    }

    public class Model
    {
        internal Model(IList<ModelMesh> meshes)
        {
            Meshes = new ModelMeshCollection(meshes);
        }

        public ModelMeshCollection Meshes { get; private set; }
    }
}
