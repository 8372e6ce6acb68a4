/*
 * An attribute that marks a method as a console command under a name and optionally ties a key to
 * it. CommandParser.ScanForBoundCommands reads these attributes to register the method and bind
 * the key.
 */
using System;

using Microsoft.Xna.Framework.Input;

namespace Callavio.Console
{
    /// <summary>
    /// Without AllowMultiple, a method carries at most one of these attributes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class BindCommandAttribute : Attribute
    {
        string commandName;

        public string CommandName
        {
            get { return commandName; }
            set { commandName = value; }
        }

        Keys boundKey;

        public Keys BoundKey
        {
            get { return boundKey; }
            set { boundKey = value; }
        }

        /// <summary>
        /// Keys.None means the scan binds no key to the command.
        /// </summary>
        public BindCommandAttribute(string commandName) : this(Keys.None, commandName)
        {
        }

        public BindCommandAttribute(Keys boundKey, string commandName)
        {
            this.boundKey = boundKey;
            this.commandName = commandName;
        }
    }
}
