using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using JJGameLibrary;

namespace JJXbox360Game
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class JJXBox360Game : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        JJGameMain game;

        public JJXBox360Game()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            // Create the Guide component, and allow
            // it to display automatically when Guide.Visible is set to True.
            Components.Add(new GamerServicesComponent(this));

            Guide.SimulateTrialMode = false;
        }


        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any
        /// components and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Set the title of the window
            Window.Title = "Monkey Madness";

            // Get the version
            string version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            game.SetVersion(version);

            // Get the trial mode
            bool isTrial = false;
#if WINDOWS
            isTrial = Guide.IsTrialMode;
#endif
#if XBOX
            isTrial = Guide.IsTrialMode;
#endif

            // Set the Gamer ID And set the trial mode
            game.SetName("Monkey_X");
            game.SetTrial(isTrial);
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {

            Rectangle gameWindow = new Rectangle(
                    GraphicsDevice.Viewport.X,
                    GraphicsDevice.Viewport.Y,
                    GraphicsDevice.Viewport.Width,
                    GraphicsDevice.Viewport.Height);

            Rectangle titleSafeArea = GetTitleSafeArea(0.9f, gameWindow);

            game = new JJGameMain(this, gameWindow, titleSafeArea);
        }

        // this funtion takes a percentage (80% or whatever) and the rectangle you want to
        // make smaller to find the "safe" area. for ex, xbox 360 title safe percentage is 90%
        // so you want to create a new game DS of 90 % the size, then scale it (done elsewhere)
        protected Rectangle GetTitleSafeArea(float percent, Rectangle r)
        {
            Rectangle titleSafeArea = new Rectangle();
            float border = (1 - percent) / 2;
            titleSafeArea.X = (int)(border * r.Width);
            titleSafeArea.Y = (int)(border * r.Height);
            titleSafeArea.Width = (int)(percent * r.Width);
            titleSafeArea.Height = (int)(percent * r.Height);
            return titleSafeArea;
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            PlayerIndex index;
            GamePadState state;
            bool isActive = false;
            if (ActiveState(out index, out state))
            {
                if (game.IsFrontPageVisible())
                {
                    game.GamePadIndex = index;
                    isActive = HandleGamePadInput(state, gameTime);
                }
                else if (index == game.GamePadIndex)
                    isActive = HandleGamePadInput(state, gameTime);
            }

            JJGameMain.GameResult result = game.Update(gameTime, new Point(-1, -1), isActive);
            if (result == JJGameMain.GameResult.QUIT)
                this.Exit();

            bool isTrial = false;
#if WINDOWS
            isTrial = Guide.IsTrialMode;
#endif
#if XBOX
            isTrial = Guide.IsTrialMode;
#endif
            if (!isTrial)
            {
                // just expired, set the game class next purchase flag
                game.SetTrial(false);
            }

            base.Update(gameTime);
        }

        private bool ActiveState(out PlayerIndex i, out GamePadState s)
        {
            PlayerIndex[] pad = new[] { PlayerIndex.One, PlayerIndex.Two,
                PlayerIndex.Three, PlayerIndex.Four };
            i = PlayerIndex.One;

            foreach (PlayerIndex p in pad)
            {
                s = GamePad.GetState(p);
                if (s.IsConnected)
                {
                    if (s.Buttons.A == ButtonState.Pressed || s.Buttons.Start == ButtonState.Pressed)
                    {
                        i = p;
                        return true;
                    }
                    if (s.Buttons.Back == ButtonState.Pressed)
                    {
                        i = p;
                        return true;
                    }
                    if (s.ThumbSticks.Left.Y != 0 || s.ThumbSticks.Left.X != 0)
                    {
                        i = p;
                        return true;
                    }
                    if (s.DPad.Down == ButtonState.Pressed || s.DPad.Up == ButtonState.Pressed ||
                        s.DPad.Left == ButtonState.Pressed || s.DPad.Right == ButtonState.Pressed)
                    {
                        i = p;
                        return true;
                    }
                }
            }
            s = GamePad.GetState(PlayerIndex.One);
            return false;
        }

        private bool HandleGamePadInput(GamePadState padState, GameTime time)
        {
            // Check for exit.
            if (padState.Buttons.Back == ButtonState.Pressed)
                if (game.Back(time))
                    this.Exit();

            if (padState.ThumbSticks.Left.X < 0.0f)
                game.Left(time);
            if (padState.ThumbSticks.Left.X > 0.0f)
                game.Right(time);
            if (padState.DPad.Left == ButtonState.Pressed)
                game.Left(time);
            if (padState.DPad.Right == ButtonState.Pressed)
                game.Right(time);
            if (padState.Buttons.A == ButtonState.Pressed)
                game.Jump(time);
            if (padState.ThumbSticks.Left.Y > 0.0f)
                game.Up(time);
            if (padState.ThumbSticks.Left.Y < 0.0f)
                game.Down(time);
            if (padState.DPad.Down == ButtonState.Pressed)
                game.Down(time);
            if (padState.DPad.Up == ButtonState.Pressed)
                game.Up(time);
            if (padState.Buttons.Start == ButtonState.Pressed)
                game.Start();
            if (padState.Buttons.A == ButtonState.Pressed)
                return true;

            return false;
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            game.Draw();
            base.Draw(gameTime);
        }
    }
}
