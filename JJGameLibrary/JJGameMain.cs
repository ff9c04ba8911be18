/*
 * Runs a single-screen catching game with a two-item front menu, driven by a shell that forwards
 * input to the Up, Down, Back, Start, Left, Right and Jump methods and calls Update and then Draw
 * each frame. The playing flag switches between the front page and play. Menu moves, menu choices
 * and Back all share one quarter-second press gate kept in lastPress. During play Update applies
 * gravity to the monkey, speeds the banana up as the score rises, and counts catches and misses.
 * EndGame returns to the front page and stores a result line that Draw shows under the menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JJGameLibrary
{
    /// <summary>
    /// The game itself: a front page, and a monkey that catches falling bananas.
    /// </summary>
    public class JJGameMain
    {
        /// <summary>
        /// Once the menu's Quit item is chosen, Update returns QUIT on that call and on every later
        /// call.
        /// </summary>
        public enum GameResult { CONTINUE, QUIT }

        const int MonkeyWidth = 40, MonkeyHeight = 60, BananaSize = 20;
        static readonly TimeSpan PressDelay = TimeSpan.FromSeconds(0.25);

        Game game;
        SpriteBatch spriteBatch;
        SpriteFont font;
        Texture2D blank;
        Rectangle field;
        Random random = new Random();

        string version = "", name = "", result = "";
        bool isTrial, playing, quit;
        int selected;
        /// <summary>
        /// Starting at minus PressDelay lets a press at game time zero through the gate, because 0
        /// minus -0.25 s is 0.25 s, which is not less than PressDelay.
        /// </summary>
        TimeSpan lastPress = -PressDelay;

        // top left corners, and the monkey's downward speed
        Vector2 monkey, banana;
        float speedY;
        internal int score, lives;

        public PlayerIndex GamePadIndex { get; set; }

        // the monkey's y when it stands on the bottom of the field
        int Ground
        {
            // For example, a field bottom of 456 gives a Ground of 396.
            get { return this.field.Bottom - MonkeyHeight; }
        }

        internal Rectangle MonkeyRectangle
        {
            // The casts truncate, so a monkey at x 40.9 is drawn and tested for collisions at 40.
            get { return new Rectangle((int)monkey.X, (int)monkey.Y, MonkeyWidth, MonkeyHeight); }
        }

        internal Rectangle BananaRectangle
        {
            get { return new Rectangle((int)banana.X, (int)banana.Y, BananaSize, BananaSize); }
        }

        /// <summary>
        /// Loads the font and the placeholder art; the play field is the title-safe area.
        /// </summary>
        public JJGameMain(Game game, Rectangle gameWindow, Rectangle titleSafeArea)
        {
            this.game = game;
            field = titleSafeArea;
            spriteBatch = new SpriteBatch(game.GraphicsDevice);
            font = game.Content.Load<SpriteFont>("Font");
            blank = new Texture2D(game.GraphicsDevice, 1, 1);
            blank.SetData(new[] { Color.White });
        }

        public void SetVersion(string version)
        {
            this.version = version;
        }

        public void SetName(string name)
        {
            this.name = name;
        }

        public void SetTrial(bool isTrial)
        {
            this.isTrial = isTrial;
        }

        public bool IsFrontPageVisible()
        {
            return !playing;
        }

        // menu input takes one press in each quarter second
        bool Pressed(GameTime time)
        {
            // Only an accepted press moves lastPress. With presses at 0.0, 0.1 and 0.3 s, the
            // first and third are accepted.
            if (time.TotalGameTime - lastPress < PressDelay)
                return false;
            lastPress = time.TotalGameTime;
            return true;
        }

        public void Up(GameTime time)
        {
            // Up and Down only change the selection; Update applies it when isActive is set.
            if (!playing && Pressed(time))
                selected = 0;
        }

        public void Down(GameTime time)
        {
            if (!playing && Pressed(time))
                selected = 1;
        }

        /// <summary>
        /// On the front page returns true (exit); during play ends the game.
        /// </summary>
        public bool Back(GameTime time)
        {
            if (!Pressed(time))
                return false;
            if (!playing)
                return true;
            // Back ends the game here and returns false. The press it just used blocks another
            // Back for a quarter second, so the same press does not also exit from the front page.
            EndGame("Score " + score);
            return false;
        }

        public void Start()
        {
            if (!playing)
                NewGame();
        }

        public void Left(GameTime time)
        {
            // The monkey moves at 300 pixels per second, so a 0.1 s frame moves it 30 pixels.
            Move(-300 * (float)time.ElapsedGameTime.TotalSeconds);
        }

        public void Right(GameTime time)
        {
            Move(300 * (float)time.ElapsedGameTime.TotalSeconds);
        }

        void Move(float dx)
        {
            if (playing)
                monkey.X = MathHelper.Clamp(monkey.X + dx, field.Left, field.Right - MonkeyWidth);
        }

        public void Jump(GameTime time)
        {
            // The exact comparison works because Update snaps the monkey to Ground on landing, and
            // it rules out a jump in mid-air.
            if (playing && monkey.Y == Ground)
                speedY = -600;
        }

        /// <summary>
        /// On the front page isActive picks the selected item; in play moves the monkey and the banana.
        /// </summary>
        public GameResult Update(GameTime time, Point touch, bool isActive)
        {
            // Choosing a menu item goes through the same press gate, so a choice made within a
            // quarter second of any accepted press is ignored.
            if (!playing && isActive && Pressed(time))
            {
                if (selected == 0)
                    NewGame();
                else
                    quit = true;
            }
            if (quit)
                return GameResult.QUIT;
            if (!playing)
                return GameResult.CONTINUE;

            float seconds = (float)time.ElapsedGameTime.TotalSeconds;
            // Speed is updated before position. After a jump at -600, a 0.1 s frame gives a speed
            // of -450 and moves the monkey up 45 pixels.
            speedY += 1500 * seconds;
            monkey.Y += speedY * seconds;
            if (monkey.Y >= Ground)
            {
                // Snapping to Ground and zeroing the speed makes Jump's equality test true again.
                monkey.Y = Ground;
                speedY = 0;
            }

            // The banana falls 10 pixels per second faster for each point: 150 at score 0 and 250
            // at score 10.
            banana.Y += (150 + 10 * score) * seconds;
            // A catch is tested before the bottom, so a banana that touches both the monkey and
            // the bottom in one frame counts as caught.
            if (BananaRectangle.Intersects(MonkeyRectangle))
            {
                score++;
                DropBanana();
            }
            else if (banana.Y + BananaSize >= field.Bottom)
            {
                lives--;
                DropBanana();
            }

            // Each miss takes one life and drops a new banana, so three misses from NewGame bring
            // lives to exactly zero.
            if (lives == 0)
                EndGame("Game over  Score " + score);
            else if (isTrial && score >= 10)
                EndGame("Score " + score + "\nBuy the full game to play on");
            return GameResult.CONTINUE;
        }

        void NewGame()
        {
            playing = true;
            score = 0;
            lives = 3;
            speedY = 0;
            // This is horizontally centred; MonkeyWidth / 2 is integer division, giving 20.
            monkey = new Vector2(field.Center.X - MonkeyWidth / 2, Ground);
            DropBanana();
        }

        void DropBanana()
        {
            // The upper bound of Random.Next is exclusive, so adding 1 lets the banana's left edge
            // reach field.Right - BananaSize and no further.
            banana = new Vector2(random.Next(field.Left, field.Right - BananaSize + 1), field.Top);
        }

        void EndGame(string text)
        {
            playing = false;
            // NewGame does not clear result, so the last outcome stays on the front page until the
            // next EndGame.
            result = text;
        }

        public void Draw()
        {
            game.GraphicsDevice.Clear(Color.DarkGreen);
            spriteBatch.Begin();
            string text;
            if (playing)
            {
                spriteBatch.Draw(blank, MonkeyRectangle, Color.SaddleBrown);
                spriteBatch.Draw(blank, BananaRectangle, Color.Yellow);
                text = "Score " + score + "  Lives " + lives;
            }
            else
            {
                text = "Monkey Madness\n\n" + (selected == 0 ? "> Play\n  Quit" : "  Play\n> Quit") +
                    "\n\n" + result + "\n\n" + name + "\nVersion " + version + (isTrial ? "\nTrial version" : "");
            }
            // Both the play status and the front page text are drawn from the top-left of the
            // field.
            spriteBatch.DrawString(font, text, new Vector2(field.X, field.Y), Color.White);
            spriteBatch.End();
        }
    }
}
