using System;

namespace Callavio.Weapons
{
    /// <summary>
    /// What a weapon fires.
    /// </summary>
    [Serializable]
    public struct ProjectileProperties
    {
    }
}
