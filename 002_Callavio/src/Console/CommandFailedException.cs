/*
 * Thrown by CommandParser.ProcessCommand for an unknown command name; it carries the split input
 * words.
 */
using System;

namespace Callavio.Console
{
    [Serializable]
    public class CommandFailedException : Exception
    {
        string[] commands;

        public string[] Commands
        {
            get { return commands; }
        }


        public CommandFailedException(string[] commands)
        {
            this.commands = commands;
        }
    }
}
