/*
 * Keeps a static map from lower-cased command names to handlers and sends console lines to them.
 * Names are lower-cased both when registering and when looking up, so "Exit" and "exit" reach the
 * same handler. ScanForBoundCommands fills the map by reflecting over assemblies for methods
 * marked with BindCommandAttribute, and it also binds their keys through InputHandler.
 * ProcessCommand finds the handler from the first word and passes it every word, including the
 * command name at index 0.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Callavio.Engine.Plugins;

namespace Callavio.Console
{
    public static class CommandParser
    {
        static Dictionary<string, ExecuteCommandFromString> commands = new Dictionary<string, ExecuteCommandFromString>();

        public static void RegisterCommand(string commandName, ExecuteCommandFromString command)
        {
            // A duplicate name keeps the first handler. Debug.Fail only acts in debug builds, so
            // release builds ignore the duplicate without any message.
            if (commands.ContainsKey(commandName.ToLower()))
            {
                Debug.Fail("Command already bound.");
            }
            else
                commands.Add(commandName.ToLower(), command);
        }

        public static void ProcessCommand(string commandLine)
        {
            // Splitting on single spaces turns doubled spaces into empty words. An empty line
            // yields one empty word, and looking that up fails unless "" has been registered.
            string[] commandArgs = commandLine.Split(' ');

            ExecuteCommandFromString command;
            try
            {
                command = commands[commandArgs[0].ToLower()];
            }
            catch (KeyNotFoundException)
            {
                // Only a missing name becomes CommandFailedException; exceptions thrown by the
                // handler itself reach the caller unchanged.
                throw new CommandFailedException(commandArgs);
            }
            command(commandArgs);
        }

        public static Dictionary<string, ExecuteCommandFromString> Commands
        {
            get { return commands; }
        }

        public static void ScanForBoundCommands()
        {
            ScanForBoundCommands(AppDomain.CurrentDomain.GetAssemblies());
        }

        public static void ScanForBoundCommands(IEnumerable<Assembly> assemblies)
        {
            foreach (var assembly in assemblies)
            {
                var types = assembly.GetTypes();
                foreach (var type in types)
                {
                    // GetMethods returns public static and instance methods, including inherited
                    // ones.
                    var methods = type.GetMethods();
                    foreach (var method in methods)
                    {
                        var bindings = (BindCommandAttribute[])method.GetCustomAttributes(typeof(BindCommandAttribute), false);
                        foreach (var binding in bindings)
                        {
                            Debug.WriteLine(binding.CommandName + " is bound to " + method.Name, "Bound command found");
                            // CreateDelegate with a null target binds a static method whose
                            // signature matches ExecuteCommandFromString; it throws
                            // ArgumentException otherwise.
                            RegisterCommand(binding.CommandName, (ExecuteCommandFromString)Delegate.CreateDelegate(typeof(ExecuteCommandFromString), null, method));

                            if (binding.BoundKey != Keys.None)
                            {
                                InputHandler.BindToCommand(binding.BoundKey, binding.CommandName);
                            }
                        }
                    }
                }
            }
        }
    }
}
