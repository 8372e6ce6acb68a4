/*
 * Checks console command parsing, the console transcript and keyboard and mouse handling, mostly
 * through the one game that TheGame.Instance returns. The command registry, key bindings, console
 * input line and camera are static or shared across tests. A test that changes one of them puts it
 * back in a finally block, or uses its own names, such as a "test" prefix or a key no other test
 * uses. Input is driven by InputFeed and game frames, and handlers run during those frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Callavio.Console;
using Callavio.Engine;
using Callavio.Engine.Plugins;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Callavio.Tests
{
    // Found by GameManager's scan of every loaded assembly when the game starts.
    public static class TestScannedCommands
    {
        /// <summary>
        /// Static, because the bound command methods are static. Received keeps the split line of
        /// the last testScannedEcho run and KeyedRuns counts runs of testScannedKeyed, so a test
        /// compares against the value before it acts.
        /// </summary>
        public static string[] Received;
        public static int KeyedRuns;

        [BindCommand("testScannedEcho")]
        public static void Echo(string[] commands)
        {
            Received = commands;
        }

        /// <summary>
        /// BoundKey ties F12 to the command when the scan registers it, which puts a KeyMapping for
        /// F12 into InputHandler.BoundCommands.
        /// </summary>
        [BindCommand("testScannedKeyed", BoundKey = Keys.F12)]
        public static void Keyed(string[] commands)
        {
            KeyedRuns++;
        }

        /// <summary>
        /// Not public, so a scan that takes only public static methods must leave it out; the third
        /// test checks that no command exists under this name.
        /// </summary>
        [BindCommand("testScannedHidden")]
        internal static void Hidden(string[] commands)
        {
        }
    }

    public class ConsoleAndInputTests
    {
        [Fact]
        public void CommandParserRunsTheFirstCommandRegisteredUnderANameInAnyCase()
        {
            string[] received = null;
            CommandParser.RegisterCommand("testRecord", commands => received = commands);
            // A second registration whose name differs only in case, with a handler that would
            // null the result, shows whether it replaced the first.
            CommandParser.RegisterCommand("TESTRECORD", commands => received = null);

            CommandParser.ProcessCommand("TestRecord one two");

            // The handler gets the whole line split on spaces with the command word first, in the
            // casing that was typed, not the registered one.
            Assert.Equal(new[] { "TestRecord", "one", "two" }, received);
        }

        [Fact]
        public void UnknownCommandThrowsWithTheSplitLine()
        {
            // The failure carries the split words of the line, command word included, so a caller
            // can report which word was unknown.
            CommandFailedException failure = Assert.Throws<CommandFailedException>(() => CommandParser.ProcessCommand("testNoSuchCommand a b"));
            Assert.Equal(new[] { "testNoSuchCommand", "a", "b" }, failure.Commands);
        }

        [Fact]
        public void ScanFindsPublicStaticBoundCommandsAndBindsTheirKeys()
        {
            // The scan has to have run in this game before the scanned command is processed below.
            TestTrench game = TheGame.Instance;

            CommandParser.ProcessCommand("testScannedEcho x");
            Assert.Equal(new[] { "testScannedEcho", "x" }, TestScannedCommands.Received);
            Assert.False(CommandParser.Commands.ContainsKey("testscannedhidden"));
            Assert.Contains(new InputHandler.KeyMapping(Keys.F12, "testScannedKeyed"), InputHandler.BoundCommands);
            // The counter is static and may already be above zero, so only the rise of one from
            // this count is checked.
            int runs = TestScannedCommands.KeyedRuns;
            game.Type(Keys.F12);
            Assert.Equal(runs + 1, TestScannedCommands.KeyedRuns);
        }

        [Fact]
        public void ConsoleReadRunsTheInputLineAndReportsAnUnknownCommand()
        {
            // The console is shared, so its current input line is kept here and restored in the
            // finally block.
            string line = StandardConsole.InputLine.ToString();
            string[] received = null;
            CommandParser.RegisterCommand("testRead", commands => received = commands);
            try
            {
                StandardConsole.InputLine.Clear().Append("testRead now");
                // Read runs whatever InputLine holds as a command line.
                StandardConsole.Read();
                Assert.Equal(new[] { "testRead", "now" }, received);

                StandardConsole.InputLine.Clear().Append("testUnknownWord now");
                StandardConsole.Read();
                // An unknown word is written to the transcript as the word, a colon and the
                // message, with a new line, rather than thrown out of Read.
                Assert.Equal("testUnknownWord: Command not recognised." + Environment.NewLine, StandardConsole.Transcript.Last());
            }
            finally
            {
                StandardConsole.InputLine.Clear().Append(line);
            }
        }

        [Fact]
        public void ConsoleWriteLineEndsWithANewLineAndFailUpperCasesTheHeadlineAndPutsTheDetailAfterABlankLine()
        {
            string newLine = Environment.NewLine;
            StandardConsole.Write("test part");
            StandardConsole.WriteLine("test line");
            // Each call adds its own transcript entry: Write adds the text as given, and WriteLine
            // adds it with Environment.NewLine on the end.
            Assert.Equal(new[] { "test part", "test line" + newLine }, StandardConsole.Transcript.Skip(StandardConsole.Transcript.Count - 2));

            int count = StandardConsole.Transcript.Count;
            StandardConsole.Fail("test failure", "what went wrong");
            // Fail with a detail adds three entries: the upper-cased headline, a lone new line,
            // then the detail, each ending in a new line.
            Assert.Equal(new[] { "TEST FAILURE" + newLine, newLine, "what went wrong" + newLine }, StandardConsole.Transcript.Skip(count));

            count = StandardConsole.Transcript.Count;
            StandardConsole.Fail("test headline only");
            Assert.Equal(new[] { "TEST HEADLINE ONLY" + newLine }, StandardConsole.Transcript.Skip(count));
        }

        [Fact]
        public void KeyHandlersFireDownOnceThenPressOnEachLaterFrameWhileHeldThenUpOnRelease()
        {
            TestTrench game = TheGame.Instance;
            int downs = 0, presses = 0, ups = 0;
            // The three handlers are for key down, for each later frame the key is still held, and
            // for key up, in that order.
            InputHandler.RegisterKey(Keys.K, () => downs++, () => presses++, () => ups++);
            try
            {
                InputFeed.Press(Keys.K);
                game.Frame(0.01);
                // The first frame with K held counts as the down only, with no press yet.
                Assert.Equal((1, 0, 0), (downs, presses, ups));
                game.Frame(0.01);
                game.Frame(0.01);
                // Each of the two further frames with K still held adds one press.
                Assert.Equal((1, 2, 0), (downs, presses, ups));
                InputFeed.Release(Keys.K);
                game.Frame(0.01);
                Assert.Equal((1, 2, 1), (downs, presses, ups));
            }
            finally
            {
                // K must not stay held for later tests, and the extra frame lets the handler see
                // the release.
                InputFeed.ReleaseAll();
                game.Frame(0.01);
            }
        }

        [Fact]
        public void TwoRegistrationsForOneKeyBothRun()
        {
            TestTrench game = TheGame.Instance;
            int firstDown = 0, firstUp = 0, secondDown = 0, secondUp = 0;
            // A second registration for the same key is added beside the first rather than
            // replacing it; this overload takes a down and an up handler.
            InputHandler.RegisterKey(Keys.L, () => firstDown++, () => firstUp++);
            InputHandler.RegisterKey(Keys.L, () => secondDown++, () => secondUp++);

            game.Type(Keys.L);

            // Type gives one down and one up, and both registrations see each of them.
            Assert.Equal((1, 1, 1, 1), (firstDown, firstUp, secondDown, secondUp));
        }

        [Fact]
        public void KeyBoundToACommandRunsItAndIsSavedAsXmlToAStreamOrAFile()
        {
            TestTrench game = TheGame.Instance;
            string[] received = null;
            CommandParser.RegisterCommand("testBoundToKey", commands => received = commands);
            // The whole line with its arguments is stored, and pressing the key runs it through
            // the parser, which splits it into words.
            InputHandler.BindToCommand(Keys.N, "testBoundToKey with argument");

            game.Type(Keys.N);

            Assert.Equal(new[] { "testBoundToKey", "with", "argument" }, received);
            Assert.Contains(new InputHandler.KeyMapping(Keys.N, "testBoundToKey with argument"), InputHandler.BoundCommands);
            // XPath for one mapping in the XmlSerializer layout of a KeyMapping array, with the
            // key written as its enum name.
            string mapping = "/ArrayOfKeyMapping/KeyMapping[Key='N' and Command='testBoundToKey with argument']";
            MemoryStream stream = new MemoryStream();
            // SaveMappings writes to the stream, which is rewound to the start before it is read
            // back.
            InputHandler.SaveMappings(stream);
            stream.Position = 0;
            XmlDocument document = new XmlDocument();
            document.Load(stream);
            Assert.NotNull(document.SelectSingleNode(mapping));

            // A longer file already there is replaced, not overwritten in part.
            string file = Path.Combine(Path.GetTempPath(), "tengine-" + Guid.NewGuid() + ".xml");
            // 100000 characters is far longer than the XML, so if the save only overwrote the
            // start of the file, the trailing x characters would break the load.
            File.WriteAllText(file, new string('x', 100000));
            try
            {
                InputHandler.SaveMappings(file);
                document = new XmlDocument();
                document.Load(file);
                Assert.NotNull(document.SelectSingleNode(mapping));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void NoKeyHandlerFiresWhileInputGoesToTheConsole()
        {
            TestTrench game = TheGame.Instance;
            int downs = 0;
            InputHandler.RegisterKeyDown(Keys.O, () => downs++);
            string line = StandardConsole.InputLine.ToString();
            // While this is set, typed keys go to the console rather than to key handlers, and the
            // typed key may change the input line, which is restored in finally.
            StandardConsole.RedirectInputToConsole = true;
            try
            {
                game.Type(Keys.O);
                Assert.Equal(0, downs);
            }
            finally
            {
                StandardConsole.RedirectInputToConsole = false;
                StandardConsole.InputLine.Clear().Append(line);
            }
            // With the redirect off again, the same key reaches the handler once.
            game.Type(Keys.O);
            Assert.Equal(1, downs);
        }

        [Fact]
        public void MouseOffCentreGivesItsRelativePositionAndAtTheCentreCallsTheCentredHandlers()
        {
            TestTrench game = TheGame.Instance;
            Camera camera = GameManager.Camera;
            Vector3 position = camera.Position;
            Vector3 direction = camera.TargetDirection;
            int moved = 0, centred = 0;
            InputHandler.RegisterMouseMovement(() => moved++);
            InputHandler.RegisterMouseCentered(() => centred++);
            try
            {
                // (600, 150) is right of and above the centre, (400, 300), of an 800 by 600 area.
                InputFeed.MoveMouse(600, 150);
                game.Frame(0.01);
                // 600 / 800 * 2 - 1 = 0.5 and 150 / 600 * 2 - 1 = -0.5; one moved call for each axis.
                Assert.Equal(0.5, InputHandler.RelativeMousePositionX);
                Assert.Equal(-0.5, InputHandler.RelativeMousePositionY);
                // Off the centre, the movement handler runs once for each axis and the centred
                // handler not at all.
                Assert.Equal((2, 0), (moved, centred));

                // The handler put the mouse back at the centre, (400, 300).
                game.Frame(0.01);
                Assert.Equal(0, InputHandler.RelativeMousePositionX);
                Assert.Equal(0, InputHandler.RelativeMousePositionY);
                // At the centre, the centred handler runs once for each axis and the movement
                // count stays at 2.
                Assert.Equal((2, 2), (moved, centred));
            }
            finally
            {
                // The camera is shared, so whatever these frames did to it is undone by restoring
                // its position and look direction.
                camera.Position = position;
                camera.LookAt(position + direction);
            }
        }
    }
}
