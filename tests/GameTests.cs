/*
 * Builds the real shell and runs one frame so that it creates its game. The constructor then reads
 * that game from the shell's private "game" field by reflection and drives it directly. Time hands
 * out frames with a running total, so the press gate sees time move forward. Drop lines the monkey
 * up with the banana, or away from it, and then steps 60 Hz frames until the score or lives
 * change. Test parallelization is switched off, and the trial test restores the static
 * Guide.IsTrialMode before it ends.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using JJGameLibrary;
using JJXbox360Game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test drives the game that the real shell made and set up in its first frame.
    /// </summary>
    public class GameTests : IDisposable
    {
        /// <summary>
        /// Update ignores its touch argument, so this point is only something to pass.
        /// </summary>
        static readonly Point NoTouch = new Point(-1, -1);
        readonly JJXBox360Game shell = new JJXBox360Game();
        readonly JJGameMain main;
        TimeSpan total;

        public GameTests()
        {
            shell.RunOneFrame();
            // The field name must match the shell's private field exactly, or GetField returns
            // null and the cast fails.
            main = (JJGameMain)typeof(JJXBox360Game).GetField("game", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shell);
        }

        public void Dispose()
        {
            shell.Dispose();
        }

        // a frame that lasts the given seconds
        GameTime Time(double seconds)
        {
            TimeSpan elapsed = TimeSpan.FromSeconds(seconds);
            // Even a zero-length frame is added to the total, so the order of Time calls sets the
            // time of each press.
            total += elapsed;
            return new GameTime(total, elapsed);
        }

        // moves the monkey under the banana, or to the far side from it, and lets the banana fall
        void Drop(bool catchIt)
        {
            // Moving at 300 pixels per second for dx / 300 seconds covers the gap between the
            // centres exactly, unless the clamp stops the monkey at the field's edge.
            float dx = main.BananaRectangle.Center.X - main.MonkeyRectangle.Center.X;
            if (!catchIt)
                dx = main.BananaRectangle.Center.X < 400 ? 1000 : -1000;
            if (dx > 0)
                main.Right(Time(dx / 300));
            else
                main.Left(Time(-dx / 300));
            int score = main.score, lives = main.lives;
            // The loop is capped at 1000 frames. Passing false for isActive stops a finished game
            // from picking a menu item.
            for (int i = 0; i < 1000 && score == main.score && lives == main.lives; i++)
                main.Update(Time(1.0 / 60), NoTouch, false);
        }

        [Fact]
        public void StartShowsTheFrontPageAndBackExits()
        {
            Assert.Equal("Monkey Madness", shell.Window.Title);
            Assert.True(main.IsFrontPageVisible());
            // At total time 0, Back passes the gate because lastPress starts a quarter second
            // earlier.
            Assert.True(main.Back(Time(0)));
        }

        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
        [DllImport("libSDL2-2.0.so.0")]
        static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_JoystickSetVirtualButton(IntPtr pad, int button, byte value);

        [Fact]
        public void PadMovesTheMonkey()
        {
            // Start alone, on a virtual controller (type 1, Start is button 6), starts a game
            IntPtr controller = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
            SDL_JoystickSetVirtualButton(controller, 6, 1);
            object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shell);
            platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
            shell.RunOneFrame();
            Assert.False(main.IsFrontPageVisible());
            int x = main.MonkeyRectangle.X;
            GamePadState pad = new GamePadState(new Vector2(1, 0), Vector2.Zero, 0, 0, 0);
            typeof(JJXBox360Game).GetMethod("HandleGamePadInput", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(shell, new object[] { pad, Time(0.1) });
            // This expects a full right stick over 0.1 s to move the monkey 300 × 0.1 = 30 pixels,
            // the same rate as Right.
            Assert.Equal(x + 30, main.MonkeyRectangle.X);
        }

        [Fact]
        public void MenuPlaysBacksOutAndQuitsOnePressAtATime()
        {
            // At time 0, Update starts a game and uses up the press. Back at 0.1 s is then
            // rejected, but Back at 0.3 s is accepted and ends the game.
            Assert.Equal(JJGameMain.GameResult.CONTINUE, main.Update(Time(0), NoTouch, true));
            main.Back(Time(0.1));
            Assert.False(main.IsFrontPageVisible());
            Assert.False(main.Back(Time(0.2)));
            Assert.True(main.IsFrontPageVisible());
            // the same press of Back does not also exit
            Assert.False(main.Back(Time(0.1)));
            // At 0.7 s, Down is accepted. Update at 1.0 s then picks Quit, and QUIT stays even
            // with isActive false.
            main.Down(Time(0.3));
            Assert.Equal(JJGameMain.GameResult.QUIT, main.Update(Time(0.3), NoTouch, true));
            Assert.Equal(JJGameMain.GameResult.QUIT, main.Update(Time(0.3), NoTouch, false));
        }

        [Fact]
        public void MonkeyStaysInTheFieldAndJumpsFromTheBottom()
        {
            main.Start();
            int bottom = main.MonkeyRectangle.Y;
            // the field is the title-safe 90% of the 800x480 window
            main.Left(Time(10));
            // The field spans 40 to 760, so the right-hand limit is 760 - 40 = 720.
            Assert.Equal(40, main.MonkeyRectangle.X);
            main.Right(Time(10));
            Assert.Equal(720, main.MonkeyRectangle.X);

            main.Jump(Time(0));
            main.Update(Time(0.1), NoTouch, false);
            int y = main.MonkeyRectangle.Y;
            Assert.True(y < bottom);
            // no second jump in the air
            main.Jump(Time(0));
            main.Update(Time(0.1), NoTouch, false);
            // Frames after the jump move the monkey by -45 and then by -30; the range allows for
            // truncation. The final 1 s frame overshoots and is snapped back to the bottom.
            Assert.InRange(y - main.MonkeyRectangle.Y, 29, 31);
            main.Update(Time(1), NoTouch, false);
            Assert.Equal(bottom, main.MonkeyRectangle.Y);
        }

        [Fact]
        public void CatchScoresAndMissesEndTheGame()
        {
            main.Start();
            Drop(true);
            Assert.Equal(1, main.score);
            // Two misses take lives from 3 to 1, and the third makes it zero and ends the game.
            Drop(false);
            Drop(false);
            Assert.Equal(1, main.lives);
            Drop(false);
            Assert.True(main.IsFrontPageVisible());
        }

        [Fact]
        public void TrialEndsAtTenPointsUntilPurchased()
        {
            main.Start();
            for (int i = 0; i < 10; i++)
                Drop(true);
            Assert.True(main.IsFrontPageVisible());
            // The test expects one shell frame to carry the purchase into the game, so that 11
            // catches pass the trial's limit of 10. The finally block resets the shared static for
            // other tests.
            Guide.IsTrialMode = false;
            try
            {
                shell.RunOneFrame();
                main.Start();
                for (int i = 0; i < 11; i++)
                    Drop(true);
                Assert.Equal(11, main.score);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }
    }
}
