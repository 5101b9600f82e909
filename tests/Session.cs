/*
 * The game loop owns the test thread while the script waits on the worker. The two threads share
 * only the action queue, the drawn-frame counter and the pixel request. Every script step waits a
 * few drawn frames so the controls see its input before the next step. A failure in the script
 * still queues Exit, which ends Run, and is rethrown after the worker is joined.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Celeste.Mod.EvneLio.Example;
using Celeste.Mod.EvneLio.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)] // one window at a time

namespace Celeste.Mod.EvneLio.Tests
{
    // The example's game, run for real under X; a script on another thread drives it with xdotool
    // (keys and buttons) and Mouse.SetPosition (moves, made inside the loop). It counts drawn
    // frames: input is read once a drawn frame, however many updates a late frame catches up on.
    public class Session : ExampleGame
    {
        /// <summary>
        /// Drained on the game thread at the start of each update, so the closures run there and
        /// not on the script's thread.
        /// </summary>
        private readonly ConcurrentQueue<Action> beforeUpdate = new ConcurrentQueue<Action>();
        /// <summary>
        /// Written only by Draw and read by the worker; volatile lets the worker see each
        /// increment.
        /// </summary>
        private volatile int frames;
        private Point pixelToRead;
        /// <summary>
        /// A handshake flag. The worker sets the point and then this flag, and Draw clears it only
        /// after storing the pixel.
        /// </summary>
        private volatile bool pixelWanted;

        /// <summary>
        /// Has one entry per Update, catch-up updates included. Read only after Play returns, once
        /// the loop has stopped.
        /// </summary>
        public readonly List<ExtendedButtonState> States = new List<ExtendedButtonState>();
        private Color pixel;

        public void Play(Action script)
        {
            Exception failure = null;
            var driver = Task.Run(() =>
            {
                try
                {
                    // Waits for the window to be drawn, then focuses it so xdotool's key and
                    // button events reach it.
                    Frames(5);
                    Xdo("search --sync --onlyvisible --name . windowfocus --sync");
                    script();
                }
                catch (Exception e) { failure = e; }
                finally { beforeUpdate.Enqueue(Exit); }
            });
            // Blocks until the queued Exit ends the loop.
            Run();
            driver.Wait();
            if (failure != null)
                throw new AggregateException(failure);
        }

        protected override void Update(GameTime gameTime)
        {
            while (beforeUpdate.TryDequeue(out var action))
                action();
            base.Update(gameTime);
            // Read after base.Update, so the entry is this frame's computed state.
            States.Add(InGameUI.CYMELIAMouseLeftButtonState);
        }

        protected override void Draw(GameTime gameTime)
        {
            // The pixel is read after the frame is drawn into the back buffer.
            base.Draw(gameTime);
            if (pixelWanted)
            {
                var data = new Color[1];
                GraphicsDevice.GetBackBufferData(new Rectangle(pixelToRead.X, pixelToRead.Y, 1, 1), data, 0, 1);
                pixel = data[0];
                pixelWanted = false;
            }
            frames++;
        }

        public void Frames(int count)
        {
            // For example, with frames at 10 and count 3, the call returns once frames reaches 13.
            // It throws after 20 s if no frames come.
            var end = frames + count;
            var clock = Stopwatch.StartNew();
            while (frames < end)
            {
                if (clock.Elapsed > TimeSpan.FromSeconds(20))
                    throw new TimeoutException("the game loop stopped");
                Thread.Sleep(2);
            }
        }

        public Color ReadPixel(int x, int y)
        {
            pixelToRead = new Point(x, y);
            pixelWanted = true;
            // Loops because Draw may already have checked the flag this frame; the read then
            // happens on a later frame.
            while (pixelWanted)
                Frames(1);
            return pixel;
        }

        public void MoveTo(int x, int y)
        {
            beforeUpdate.Enqueue(() => Mouse.SetPosition(x, y));
            Frames(3);
        }

        public void Press() { Xdo("mousedown 1"); Frames(3); }
        public void Release() { Xdo("mouseup 1"); Frames(3); }
        public void Click(int x, int y) { MoveTo(x, y); Press(); Release(); }

        public void Key(string key, int heldFrames = 3)
        {
            Xdo("keydown " + key);
            Frames(heldFrames);
            Xdo("keyup " + key);
            Frames(3);
        }

        public void Type(params string[] keys)
        {
            foreach (var key in keys)
                Key(key);
        }

        private static void Xdo(string arguments)
        {
            // A non-zero exit throws, so a failed input step fails the test.
            using var xdotool = Process.Start("xdotool", arguments);
            xdotool.WaitForExit();
            if (xdotool.ExitCode != 0)
                throw new InvalidOperationException("xdotool " + arguments + " failed");
        }
    }
}
