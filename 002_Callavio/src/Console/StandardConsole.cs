/*
 * Static console backend. It keeps the line being typed, a transcript of everything written, and
 * flags for whether the console is showing and whether keyboard input goes to it. Read passes the
 * current input line to CommandParser and turns an unknown-command failure into a console message.
 * Write and WriteLine send text both to a StreamWriter over an in-memory stream and to the
 * Transcript list. The static constructor builds all of this on first use of the class.
 * DefaultConsole holds the Console instance that the toggle command shows and hides.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

using Microsoft.Xna.Framework.Graphics;

namespace Callavio.Console
{
    public static class StandardConsole
    {
        static MemoryStream baseStream;
        static StreamWriter writer;
        static StreamReader reader;
        static Texture2D background;

        static bool redirectInputToConsole;

        public static bool RedirectInputToConsole
        {
            get { return redirectInputToConsole; }
            set { redirectInputToConsole = value; }
        }
        static StringBuilder inputLine;

        public static StringBuilder InputLine
        {
            get { return StandardConsole.inputLine; }
            set { StandardConsole.inputLine = value; }
        }
        static bool consoleShowing;

        public static bool ConsoleShowing
        {
            get { return StandardConsole.consoleShowing; }
            set { StandardConsole.consoleShowing = value; }
        }   

        static StandardConsole()
        {
            inputLine = new StringBuilder();

            consoleShowing = false;
            // 1000 is only the starting capacity; the transcript grows past it.
            transcript = new List<string>(1000);

            baseStream = new MemoryStream();
            // The writer and the reader are both built over the same MemoryStream.
            writer = new StreamWriter(baseStream);
            reader = new StreamReader(baseStream);
        }

        public static void Read()
        {
            // InputLine is read but left unchanged here.
            string rawCommands = inputLine.ToString();
            try
            {
                CommandParser.ProcessCommand(rawCommands);
            }
            catch (CommandFailedException exception)
            {
                // Commands[0] is the unrecognised first word of the line.
                StandardConsole.WriteLine(exception.Commands[0] + ": Command not recognised.");
            }
        }

        public static void Fail(string message)
        {
            Fail(message, null);
        }

        public static void Fail(string message, string detailMessage)
        {
            // The headline is upper-cased, and a detail message is set off from it by an empty
            // line.
            WriteLine(message.ToUpper());
            if (detailMessage != null)
            {
                WriteLine("");
                WriteLine(detailMessage);
            }
        }

        static List<string> transcript;
        public static List<string> Transcript
        {
            [DebuggerStepThrough]
            get { return StandardConsole.transcript; }
        }

        public static void Write(string message)
        {
            writer.Write(message);
            // Write stores its text as a separate entry with no line break, so a Write followed by
            // a WriteLine fills two entries that make up one displayed line.
            transcript.Add(message);
        }

        public static void WriteLine(string message)
        {
            writer.WriteLine(message);
            // Entries from WriteLine carry their own line break, so joining the transcript with no
            // separator rebuilds the output.
            transcript.Add(message + Environment.NewLine);
        }

        static Console defaultConsole;
        
        public static Console DefaultConsole
        {
            get { return StandardConsole.defaultConsole; }
            set { StandardConsole.defaultConsole = value; }
        }
    }
}
