/*
 * Creates and owns the Player, resolving its name first. An explicit name wins; otherwise the
 * saved PlayerName setting is used; if that is also empty, the OS user name is saved as the
 * setting and used. The manager's own Name is "<player name> Manager". It is computed in the base
 * call and recomputed when the user-name fallback applies.
 */
using System;
using Microsoft.Xna.Framework;
using Callavio.AI.Entities.Managers;

namespace Callavio.Player
{
    public class PlayerManager : GlobalManager
    {
        private Player player;

        public PlayerManager(string playerName, Game game)
            : base((String.IsNullOrEmpty(playerName) ? Callavio.Properties.Settings.Default.PlayerName : playerName) + " Manager", false, game)
        {
            if (String.IsNullOrEmpty(playerName))
                playerName = Callavio.Properties.Settings.Default.PlayerName;

            if (String.IsNullOrEmpty(Callavio.Properties.Settings.Default.PlayerName) && String.IsNullOrEmpty(playerName))
            {
                // Saving the user name keeps later runs from taking this branch again.
                Callavio.Properties.Settings.Default.PlayerName = Environment.UserName;
                Callavio.Properties.Settings.Default.Save();
                playerName = Callavio.Properties.Settings.Default.PlayerName;
                // The base call built " Manager" from an empty name, so the manager's Name is
                // rebuilt with the new one.
                Name = playerName + " Manager";
            }

            player = new Player(playerName, game);
        }

        public string PlayerName { get { return player.Name; } }

        public Player Player { get { return player; } }
    }
}
