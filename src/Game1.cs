/*
 * Runs a touch-driven shooting game on a fixed step with two states: a menu whose button starts a
 * round, and play, where zombies appear at the top every half second and walk down while the
 * player taps to shoot them. Update and Draw branch on gameState and hand off to
 * UpdateMenu/UpdatePlaying and DrawMenu/DrawPlaying, which share ammo, kills, the zombie list and
 * the timers as fields. NewGame must run before any play code, because it creates the zombie list
 * that UpdatePlaying and DrawPlaying walk. GameOver returns to the menu and stores a beaten kill
 * record in isolated storage, which LoadScore reads back at start-up.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using System.IO;
using System.IO.IsolatedStorage;
 
namespace ZombieGame
{
    /// <summary>
    /// Holds the zombie texture in a static field so every Zombie can read its size and draw it; it
    /// is set only in LoadContent, so no Zombie may be built before then.
    /// </summary>
    public struct Textures
    {
        public static Texture2D Zombie;
    }
 
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
 
        Texture2D texBackground, texMenu, texCrosshair, texAmmo, texWeapon;
        SpriteFont fntAmmo, fntMenu;
        SoundEffect sfxShot, sfxReload;
        /// <summary>
        /// DrawPlaying puts one icon per round 20 pixels apart from x 700, so a full clip of five
        /// covers x 700 to 780.
        /// </summary>
        const int AMMO_MAX = 5;
        /// <summary>
        /// Milliseconds of unpaused play between spawns, compared against zombieTimer.
        /// </summary>
        const float ZOMBIE_INTERVAL = 500;
 
        List<Zombie> zombies;
 
        int ammo;
        float zombieTimer;
        bool reloadShow;
        /// <summary>
        /// Counts milliseconds toward the 100 ms flip of reloadShow, which makes the RELOAD text
        /// blink while the clip is empty.
        /// </summary>
        float reloadTimer;
        /// <summary>
        /// Gun angle in radians; it changes only when a shot is fired and is kept between frames
        /// and rounds.
        /// </summary>
        float weaponRotation = -0.5f;
        int kills;
        int highscore;
 
        bool pause;
        GameState gameState;
        /// <summary>
        /// UpdateMenu counts the left and top edges as inside and the right and bottom edges as
        /// outside, so a press hits for x 289 to 509 and y 299 to 397.
        /// </summary>
        Rectangle rectButton = new Rectangle(289, 299, 221, 99);
 
        enum GameState
        {
            Menu,
            Playing
        }
 
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
 
            // 333333 ticks is about 33.3 ms, so Update runs roughly 30 times a second with steps
            // near 33 ms.
            TargetElapsedTime = TimeSpan.FromTicks(333333);
            InactiveSleepTime = TimeSpan.FromSeconds(1);
 
            graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft;
            graphics.IsFullScreen = true;
            graphics.ApplyChanges();
        }
 
        protected override void Initialize()
        {
            gameState = GameState.Menu;
            LoadScore();
            base.Initialize();
        }
 
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
 
            // Load all game content
            texAmmo = Content.Load<Texture2D>("textures/ammo");
            texBackground = Content.Load<Texture2D>("textures/background");
            texCrosshair = Content.Load<Texture2D>("textures/crosshair");
            Textures.Zombie = Content.Load<Texture2D>("textures/zombie");
            texWeapon = Content.Load<Texture2D>("textures/weapon");
            fntAmmo = Content.Load<SpriteFont>("fonts/fntAmmo");
            fntMenu = Content.Load<SpriteFont>("fonts/fntMenu");
            texMenu = Content.Load<Texture2D>("textures/menu");
            sfxShot = Content.Load<SoundEffect>("sounds/shot");
            sfxReload = Content.Load<SoundEffect>("sounds/reload");
        }
 
        protected override void UnloadContent()
        { }
 
        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            switch (gameState)
            {
                case GameState.Playing:
                    // Back pauses the round; Back seen again while paused ends it through
                    // GameOver.
                    if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                    {
                        if (pause)
                            GameOver();
                        else
                            pause = true;
                    }
 
                    if (!pause)
                    {
                        UpdatePlaying(gameTime);
                    }
                    else
                    {
                        // While paused, nothing in the round advances, and the first frame of a
                        // new touch anywhere resumes play.
                        TouchCollection tcPlaying = TouchPanel.GetState();
                        if (tcPlaying.Count > 0)
                        {
                            if (tcPlaying[0].State == TouchLocationState.Pressed)
                                pause = !pause;
                        }
                    }
                    break;
                case GameState.Menu:
                    if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                    {
                        // Back on the menu closes the game.
                        this.Exit();
                    }
                    UpdateMenu(gameTime);
                    break;
            }
            base.Update(gameTime);
        }
 
        public void UpdateMenu(GameTime gameTime)
        {
            TouchCollection tc = TouchPanel.GetState();
            if (tc.Count > 0)
            {
                // Only the frame a finger first lands counts, so a held touch does not start a
                // second round.
                if (tc[0].State == TouchLocationState.Pressed)
                {
                    if (tc[0].Position.X >= rectButton.X && tc[0].Position.X < rectButton.X + rectButton.Width)
                    {
                        if (tc[0].Position.Y >= rectButton.Y && tc[0].Position.Y < rectButton.Y + rectButton.Height)
                        {
                            NewGame();
                        }
                    }
                }
            }
        }
 
        public void UpdatePlaying(GameTime gameTime)
        {
            // Both timers add whole milliseconds of the elapsed step.
            zombieTimer += gameTime.ElapsedGameTime.Milliseconds;
            reloadTimer += gameTime.ElapsedGameTime.Milliseconds;
 
            if (reloadTimer > 100)
            {
                reloadTimer = 0;
                reloadShow = !reloadShow;
            }
 
            // Check if new zombies must spawn
            if (zombieTimer >= ZOMBIE_INTERVAL)
            {
                SpawnZombie();
                // The timer is set to zero rather than reduced by the interval, so any time past
                // 500 ms is dropped.
                zombieTimer = 0;
            }
 
            // Handle touches
            Vector2 positionBullet = new Vector2(-1, -1);
 
            TouchCollection tc = TouchPanel.GetState();
            if (tc.Count > 0)
            {
                if (tc[0].State == TouchLocationState.Pressed)
                {
                    // The bottom-right corner past x 700 and y 440 is the reload area; a tap there
                    // refills the clip and never fires, even with rounds left.
                    if (tc[0].Position.X > 700 && tc[0].Position.Y > 440)
                    { // Reload
                        ammo = AMMO_MAX;
                        sfxReload.Play();
                    }
                    else if (ammo > 0)
                    { // Fire weapon
                        sfxShot.Play();
                        // Angle from the point (400, 600) to the touch, with Atan2 given x first.
                        // A tap at (400, 300) gives Atan2(0, -300) = π, so the rotation is π - (π
                        // + 1.5) = -1.5.
                        weaponRotation = (float)(Math.PI - (Math.Atan2(tc[0].Position.X - 800 / 2, tc[0].Position.Y - 600) + 1.5));
                        // Only a frame that fires carries a real position; otherwise it stays at
                        // (-1, -1), off screen, where no zombie is hit.
                        positionBullet = tc[0].Position;
                        ammo--;
                    }
                }
            }
 
            // Update zombies, check collisions
            for (int i = 0; i < zombies.Count; i++)
            {
                // After a kill, the zombie that moves into slot i is tested against the off-screen
                // bullet, which misses it, and so only walks on.
                if (zombies[i].Intersects(positionBullet))
                {
                    // RemoveAt shifts the next zombie into slot i, so i steps back to test it, and
                    // resetting the bullet limits each shot to one kill.
                    zombies.RemoveAt(i);
                    i--;
                    positionBullet = new Vector2(-1, -1);
                    kills++;
                }
                else
                {
                    zombies[i].Update(gameTime);
                    // A zombie whose centre passes 480 minus half the texture height plus 30 ends
                    // the round.
                    if (zombies[i].position.Y > 480 - Textures.Zombie.Height / 2 + 30)
                        GameOver();
                }
            }
        }
 
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            // One Begin/End pair wraps both screens, so DrawMenu and DrawPlaying only queue
            // sprites.
            spriteBatch.Begin();
            switch (gameState)
            {
                case GameState.Playing:
                    DrawPlaying(gameTime);
                    break;
                case GameState.Menu:
                    DrawMenu(gameTime);
                    break;
            }
            spriteBatch.End();
            base.Draw(gameTime);
        }
 
        public void DrawMenu(GameTime gameTime)
        {
            spriteBatch.Draw(texMenu, Vector2.Zero, Color.White);
            spriteBatch.DrawString(fntMenu, "Most Kills: " + highscore, new Vector2(10, 440), Color.White);
        }
 
        public void DrawPlaying(GameTime gameTime)
        {
            spriteBatch.Draw(texBackground, Vector2.Zero, Color.White);
 
            // Draw zombies
            for (int i = 0; i < zombies.Count; i++)
            {
                zombies[i].Draw(spriteBatch);
            }
 
            // Ammo count
            if (ammo > 0) {
             
              // With rounds left, icons show the count; with none, RELOAD is drawn in their place
              // on the frames when reloadShow is set.
              for (int i = 0; i < ammo; i++)
              {
                  spriteBatch.Draw(texAmmo, new Vector2(700 + i * 20, 450), Color.White);
              }
              
            } else if (reloadShow)
              spriteBatch.DrawString(fntAmmo, "RELOAD", new Vector2(700, 450), Color.Red);
            
 
            // Current kills
            spriteBatch.DrawString(fntAmmo, "Kills: " + kills, new Vector2(5, 450), Color.Red);
 
            // The gun is drawn at (400, 500) with its origin at the left middle of the texture, so
            // it swings around that end by weaponRotation.
            spriteBatch.Draw(texWeapon, new Vector2(800 / 2, 500), null, Color.White, weaponRotation, new Vector2(0, texWeapon.Height / 2), 1, SpriteEffects.None, 0);
        }
 
        public void NewGame()
        {
            // Every field a round reads for play is reset here, and one zombie appears at once
            // instead of after the first 500 ms.
            pause = false;
            gameState = GameState.Playing;
            kills = 0;
            zombieTimer = 0;
            ammo = AMMO_MAX;
            zombies = new List<Zombie>();
            SpawnZombie();
        }
 
        public void GameOver()
        {
            // Storage is written only when the record is beaten.
            if (kills > highscore)
            {
                highscore = kills;
                SaveScore();
            }
            gameState = GameState.Menu;
        }
 
        public void SpawnZombie()
        {
            Random rand = new Random();
            // X is drawn from Width/2 up to but not including 750 - Width/2, and every zombie
            // starts at y 0.
            zombies.Add(new Zombie(new Vector2(rand.Next(Textures.Zombie.Width / 2, 750 - Textures.Zombie.Width / 2), 0)));
        }
 
        public void SaveScore()
        {
            using (IsolatedStorageFile appStorage = IsolatedStorageFile.GetUserStoreForApplication())
            using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream("highscore.dat", FileMode.Create, appStorage))
            using (StreamWriter sw = new StreamWriter(fileStream))
            {
                sw.WriteLine(highscore.ToString());
            }
        }
 
        public void LoadScore()
        {
            using (IsolatedStorageFile appStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // With no file yet, highscore keeps its default of 0.
                if (!appStorage.FileExists("highscore.dat"))
                    return;
                using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream("highscore.dat", FileMode.Open, appStorage))
                using (StreamReader sr = new StreamReader(fileStream))
                {
                    // int.Parse throws if the first line is missing or is not a number.
                    highscore = int.Parse(sr.ReadLine());
                }
            }
        }
    }
}
