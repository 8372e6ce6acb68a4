/*
 * Declares the engine's user-scoped settings on ApplicationSettingsBase. Each property is read and
 * written through the base indexer under its own name, and each default is a string that the
 * settings system converts to the property's type. Default is one shared instance that the
 * settings page, EngineSettings and the HUD all use; changes persist only when Save is called on
 * it.
 */
using System.Configuration;
using Microsoft.Xna.Framework.Graphics;

namespace Callavio.Properties
{
    /// <summary>
    /// The engine's user settings, saved between runs.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that its members can be used from several threads.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string PlayerName
        {
            get { return (string)this["PlayerName"]; }
            set { this["PlayerName"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool VSync
        {
            get { return (bool)this["VSync"]; }
            set { this["VSync"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AntiAliasing
        {
            get { return (bool)this["AntiAliasing"]; }
            set { this["AntiAliasing"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("FourSamples")]
        public MultiSampleType AASampleType
        {
            // The default string "FourSamples" is converted to the MultiSampleType member of that
            // name.
            get { return (MultiSampleType)this["AASampleType"]; }
            set { this["AASampleType"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ExternalForcesEnabled
        {
            get { return (bool)this["ExternalForcesEnabled"]; }
            set { this["ExternalForcesEnabled"] = value; }
        }
    }
}
