/*
 * Provides the built-in console commands as static methods tagged with BindCommandAttribute, so
 * CommandParser's scan registers them by name. Each command receives the whole split line, with
 * its own name at index 0 and its arguments from index 1. The commands act on engine-wide static
 * state: engine settings, the active camera, key bindings, console visibility, the pause flag and
 * the saved player name. Only ToggleConsole also has a default key.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Callavio.Engine;
using Callavio.Engine.GameStates;
using Callavio.Engine.Plugins;
using Callavio.Physics;

namespace Callavio.Console
{
    public static class DefaultCommands
    {
        #region Basic commands

        [BindCommand("set")]
        public static void Set(string[] commands)
        {
            try
            {
                string propertyString = commands[1];
                // The property is looked up by its exact public static name on
                // Settings.EngineSettings.
                PropertyInfo propInfo = typeof(Settings.EngineSettings).GetProperty(propertyString, BindingFlags.Static | BindingFlags.Public);
                // The value is the text of every word from index 2, joined with spaces, so "set
                // Fov 60" assigns the string "60". Only exceptions raised inside the setter arrive
                // wrapped in TargetInvocationException and print the usage text.
                propInfo.SetValue(null, GetArguments(commands), null);
            }
            catch (TargetInvocationException)
            {
                StandardConsole.WriteLine("Command usage: set <property> <value>. Note: valid arguments must be supplied.");
            }
        }

        [BindCommand("Exit")]
        public static void Exit(string[] commands)
        {
            GameManager.Game.Exit();
        }

        [BindCommand("LookAt")]
        public static void LookAt(string[] commands)
        {
            // float.Parse follows the current culture's number format. "LookAt 0 10 -5" aims the
            // camera at (0, 10, -5).
            float x = float.Parse(commands[1]);
            float y = float.Parse(commands[2]);
            float z = float.Parse(commands[3]);

            Vector3 target = new Vector3(x, y, z);

            Debug.WriteLine(target, "Look at");
            GraphicsHelper.ActiveCamera.LookAt(target);
        }

        [BindCommand("MoveTo")]
        public static void MoveTo(string[] commands)
        {
            float x = float.Parse(commands[1]);
            float y = float.Parse(commands[2]);
            float z = float.Parse(commands[3]);

            Vector3 pos = new Vector3(x, y, z);

            Debug.WriteLine(pos, "Move to");
            GraphicsHelper.ActiveCamera.Position = pos;
        }

        [BindCommand("bind")]
        public static void Bind(string[] commands)
        {
            // The guard requires at least a key and one command word after "bind".
            if (commands.Length < 3)
            {
                StandardConsole.WriteLine("Command usage: bind <key> <command>");
                return;
            }

            // ignoreCase lets "f5" match Keys.F5; a name that is not a Keys member makes
            // Enum.Parse throw ArgumentException.
            Keys keyToBind = (Keys)Enum.Parse(typeof(Keys), commands[1], true);
            // "bind F5 moveto 0 0 0" binds F5 to the full line "moveto 0 0 0", which
            // ProcessCommand later splits again.
            string command = GetArguments(commands);
            InputHandler.BindToCommand(keyToBind, command);

            Trace.WriteLine("Bound " + keyToBind.ToString() + " to " + command);
        }

        private static string GetArguments(string[] commands)
        {
            // Returns every word from index 2 joined with spaces. With exactly two words the count
            // is 0 and the result is an empty string.
            return string.Join(" ", commands, 2, commands.Length - 2);
        }

        /// <summary>
        /// The tilde key toggles the console once the scan binds it.
        /// </summary>
        [BindCommand("ToggleConsole", BoundKey = Keys.OemTilde)]
        public static void ToggleConsole(string[] commands)
        {
            // Each flag is flipped or set on its own, so repeated toggles keep Visible and
            // RedirectInputToConsole in step only if they started in step.
            StandardConsole.DefaultConsole.Visible = !StandardConsole.DefaultConsole.Visible;
            StandardConsole.ConsoleShowing = !GraphicsHelper.DrawModels;
            StandardConsole.RedirectInputToConsole = !StandardConsole.RedirectInputToConsole;
        }

        [BindCommand("pause")]
        public static void Pause(string[] commands)
        {
            GameManager.Paused = !GameManager.Paused;
        }

        [BindCommand("name")]
        public static void ChangeName(string[] commands)
        {
            try
            {
                // Words from index 1 become the name, so "name Red Fox" saves "Red Fox" and a bare
                // "name" saves an empty string.
                Properties.Settings.Default.PlayerName = string.Join(" ", commands, 1, commands.Length - 1);
                // Save persists the user setting, and PlayerManager reads it the next time a
                // player manager is built.
                Properties.Settings.Default.Save();
            }
            catch (ArgumentOutOfRangeException)
            {
                StandardConsole.WriteLine("Command usage: name <player name>.");
            }
        }
    }

    #endregion
}
