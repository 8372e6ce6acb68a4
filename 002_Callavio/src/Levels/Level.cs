using System.Collections.Generic;
using Callavio.ParticleSystems;

namespace Callavio.Levels
{
    /// <summary>
    /// The particle systems of a level and where its player starts.
    /// </summary>
    public class Level
    {
        private List<ParticleSystem> particleSystems = new List<ParticleSystem>();
        private PlayerStartInformation playerStartInformation = new PlayerStartInformation();

        public List<ParticleSystem> ParticleSystems
        {
            get { return particleSystems; }
        }

        public PlayerStartInformation PlayerStartInformation
        {
            get { return playerStartInformation; }
        }
    }
}
