// Stand-in for the XNA Framework's ContainmentType, which no package registry serves for this
// platform (net48 on Mono). It holds only the members this project calls.
namespace Microsoft.Xna.Framework
{
    public enum ContainmentType
    {
        Disjoint,
        Contains,
        Intersects
    }
}
