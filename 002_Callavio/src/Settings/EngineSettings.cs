/*
 * Forwards each named setting to Properties.Settings.Default, so a change made here is the same
 * change the settings page shows. Nothing is kept here, and changes stay in memory until
 * Settings.Default.Save runs, as it does when the settings page closes.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Callavio.Settings
{
    /// <summary>
    /// The settings that the console's set command can change, by their names.
    /// </summary>
    public static class EngineSettings
    {
        /// <summary>
        /// Defaults to empty; the HUD shows it before the player's health.
        /// </summary>
        public static string PlayerName
        {
            get { return Properties.Settings.Default.PlayerName; }
            set { Properties.Settings.Default.PlayerName = value; }
        }

        public static bool VSync
        {
            get { return Properties.Settings.Default.VSync; }
            set { Properties.Settings.Default.VSync = value; }
        }

        public static bool AntiAliasing
        {
            get { return Properties.Settings.Default.AntiAliasing; }
            set { Properties.Settings.Default.AntiAliasing = value; }
        }

        public static MultiSampleType AASampleType
        {
            get { return Properties.Settings.Default.AASampleType; }
            set { Properties.Settings.Default.AASampleType = value; }
        }

        public static bool ExternalForcesEnabled
        {
            get { return Properties.Settings.Default.ExternalForcesEnabled; }
            set { Properties.Settings.Default.ExternalForcesEnabled = value; }
        }
    }
}
