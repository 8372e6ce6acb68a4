/*
 * Game state used during play. Update steps every enabled agent known to the AIManager, then every
 * enabled particle system of the current level. Draw clears the screen to black, draws the visible
 * agents, then draws the visible particle systems, so particles render over agents. Both methods
 * read GameManager's statics, so GameManager's constructor must have created the AIManager before
 * this state runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Callavio.AI;
using Callavio.AI.Entities;
using Callavio.ParticleSystems;

namespace Callavio.Engine.GameStates
{
    public class GamePlayGameState : GameState
    {
        public override void Update(GameTime gameTime)
        {
            foreach (Agent agent in GameManager.AIManager.Agents)
            {
                if (agent.Enabled)
                    agent.Update(gameTime);
            }

            foreach (ParticleSystem particleSystem in GameManager.Level.ParticleSystems)
            {
                if (particleSystem.Enabled)
                    particleSystem.Update(gameTime);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Clearing first removes the previous frame before anything is drawn.
            GraphicsHelper.GraphicsDevice.Clear(Color.Black);

            foreach (Agent entity in GameManager.AIManager.Agents)
            {
                if (entity.Visible)
                    entity.Draw(gameTime);
            }

            foreach (ParticleSystem particleSystem in GameManager.Level.ParticleSystems)
            {
                if (particleSystem.Visible)
                    particleSystem.Draw(gameTime);
            }
        }
    }
}
