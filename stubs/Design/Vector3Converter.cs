// Stand-in for the XNA Framework's Vector3Converter, which no package registry serves for this
// platform (net48 on Mono). Only typeof(Vector3Converter) on PlayerStartInformation's attributes
// uses it, so it adds nothing to ExpandableObjectConverter.
using System.ComponentModel;

namespace Microsoft.Xna.Framework.Design
{
    public class Vector3Converter : ExpandableObjectConverter
    {
    }
}
