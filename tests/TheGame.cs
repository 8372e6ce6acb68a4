using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using The_Trench;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Callavio.Tests
{
    /// <summary>
    /// The Trench as its Program starts it, with frames that tests can drive one at a time.
    /// </summary>
    public class TestTrench : Trench
    {
        private TimeSpan total = TimeSpan.Zero;

        public int FramesRun;
        public string TitleWhileRunning;

        public void Frame(double seconds)
        {
            TimeSpan elapsed = TimeSpan.FromSeconds(seconds);
            total += elapsed;
            GameTime gameTime = new GameTime(total, elapsed, total, elapsed);
            Update(gameTime);
            Draw(gameTime);
        }

        /// <summary>
        /// Presses keys for one frame each, releasing each before the next.
        /// </summary>
        public void Type(params Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                InputFeed.Press(key);
                Frame(0.01);
                InputFeed.Release(key);
                Frame(0.01);
            }
        }
    }

    /// <summary>
    /// One game for the whole test run, since the engine keeps its managers in static fields. It
    /// is started with Run, and a few frames later Escape is pressed, which ends Run.
    /// </summary>
    public static class TheGame
    {
        private static readonly Lazy<TestTrench> game = new Lazy<TestTrench>(Start);

        public static TestTrench Instance
        {
            get { return game.Value; }
        }

        private static TestTrench Start()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            TestTrench trench = new TestTrench();
            trench.Components.Add(new EscapeAfterFrames(trench));
            trench.Run();
            InputFeed.ReleaseAll();
            return trench;
        }

        private class EscapeAfterFrames : GameComponent
        {
            private TestTrench trench;

            public EscapeAfterFrames(TestTrench trench)
                : base(trench)
            {
                this.trench = trench;
            }

            public override void Update(GameTime gameTime)
            {
                trench.FramesRun++;
                trench.TitleWhileRunning = trench.Window.Title;
                if (trench.FramesRun == 5)
                {
                    InputFeed.Press(Keys.Escape);
                }
                else if (trench.FramesRun > 300)
                {
                    trench.Exit();
                }
            }
        }
    }
}
