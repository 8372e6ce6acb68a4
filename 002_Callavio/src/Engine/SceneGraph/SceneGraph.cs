namespace Callavio.Engine.SceneGraph
{
    public static class SceneGraph
    {
        /// <summary>
        /// A scene node holding more entities than this splits into an octree.
        /// </summary>
        public const int MaxModelsPerNode = 8;
    }
}
