using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace ZombieGame.Tests
{
    /// <summary>Game1 as the program runs it, with its own Update called at a chosen frame length.</summary>
    class TestGame : Game1
    {
        public TestGame()
        {
            HoldKeys();
            RunOneFrame(); // Initialize, LoadContent, one Update and Draw, as Run starts them
        }

        public void Step(int ms = 33) => Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms)));

        public T Get<T>(string field) => (T)typeof(Game1).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this);

        public string State => Get<object>("gameState").ToString();
        public List<Zombie> Zombies => Get<List<Zombie>>("zombies");

        /// <summary>A finger down for one frame, then up, fed as the touch screen stand-in feeds it.</summary>
        public void Tap(float x, float y)
        {
            TouchScreen.Touch(1, TouchLocationState.Pressed, new Vector2(x, y));
            Step();
            TouchScreen.Touch(1, TouchLocationState.Released, new Vector2(x, y));
            Step(0);
        }

        /// <summary>Holds these keys down and lets go of all others (Escape is the Back button's stand-in).</summary>
        public static void HoldKeys(params Keys[] keys) =>
            typeof(Keyboard).GetMethod("SetKeys", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new List<Keys>(keys) });

        /// <summary>One press of Back: Escape down for one frame, then up.</summary>
        public void Back()
        {
            HoldKeys(Keys.Escape);
            Step();
            HoldKeys();
            Step(0);
        }
    }

    // Games are not disposed: MonoGame's OpenAL sound starts once a process and stops with the first Dispose.
    public class GameTests
    {
        TestGame game;

        public GameTests()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                if (store.FileExists("highscore.dat"))
                    store.DeleteFile("highscore.dat");
            game = new TestGame();
        }

        void Restart() => game = new TestGame();

        static string SavedScore()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (StreamReader reader = new StreamReader(store.OpenFile("highscore.dat", FileMode.Open)))
                return reader.ReadToEnd().Trim();
        }

        /// <summary>Starts a round and lets its first zombie walk down far enough to be hit.</summary>
        void StartRound()
        {
            game.Tap(400, 350);
            for (int i = 0; i < 10; i++) // at the top it is too small to hit
                game.Step();
        }

        void StartAndKillOne()
        {
            StartRound();
            Zombie zombie = game.Zombies[0];
            game.Tap(zombie.position.X, zombie.position.Y);
            Assert.Equal(1, game.Get<int>("kills"));
        }

        [Fact]
        public void StartOpensMenuWithSavedBest()
        {
            Assert.Equal("Menu", game.State);
            Assert.Equal(0, game.Get<int>("highscore"));

            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (StreamWriter writer = new StreamWriter(store.CreateFile("highscore.dat")))
                writer.WriteLine("7");
            Restart();
            Assert.Equal("Menu", game.State);
            Assert.Equal(7, game.Get<int>("highscore"));
        }

        [Fact]
        public void OnlyTapInsideStartButtonStartsRound()
        {
            game.Tap(510, 350); // the right edge is exclusive
            game.Tap(400, 398); // and so is the bottom one
            Assert.Equal("Menu", game.State);

            game.Tap(509, 397);
            Assert.Equal("Playing", game.State);
            Assert.Equal(0, game.Get<int>("kills"));
            Assert.Equal(5, game.Get<int>("ammo"));
            Assert.Single(game.Zombies);
        }

        [Fact]
        public void ZombiesSpawnWalkGrowSpeedUpAndSway()
        {
            game.NewGame();
            Zombie first = game.Zombies[0];
            game.Step();
            float y = first.position.Y, scale = first.scale, speed = first.speed;
            var sways = new HashSet<float>();
            for (int i = 0; i < 15; i++) // 16 frames of 33 ms pass 500 ms once
            {
                game.Step();
                sways.Add(first.rotation);
            }

            Assert.Equal(2, game.Zombies.Count);
            Assert.InRange(game.Zombies[1].position.X, 100, 650);
            Assert.True(first.position.Y > y);
            Assert.True(first.scale > scale);
            Assert.True(first.speed > speed);
            Assert.Contains(0.05f, sways);
            Assert.Contains(-0.05f, sways);
        }

        [Fact]
        public void TapShootsOneZombieAndNothingWithoutAmmo()
        {
            StartRound();
            game.SpawnZombie();
            Zombie first = game.Zombies[0], second = game.Zombies[1];
            second.position = first.position;

            game.Tap(first.position.X, first.position.Y);
            Assert.Equal(1, game.Get<int>("kills"));
            Assert.Equal(4, game.Get<int>("ammo"));
            Assert.Equal(new[] { second }, game.Zombies);
            Assert.NotEqual(-0.5f, game.Get<float>("weaponRotation"));

            for (int i = 0; i < 4; i++)
                game.Tap(790, 10);
            game.Tap(second.position.X, second.position.Y);
            Assert.Equal(0, game.Get<int>("ammo"));
            Assert.Equal(1, game.Get<int>("kills"));
            Assert.Contains(second, game.Zombies);

            bool reloadShow = game.Get<bool>("reloadShow");
            for (int i = 0; i < 4; i++)
                game.Step();
            Assert.NotEqual(reloadShow, game.Get<bool>("reloadShow"));
        }

        [Fact]
        public void CornerTapReloadsEvenWithAmmoLeft()
        {
            game.Tap(400, 350);
            game.Tap(700, 460); // x 700 is not yet the corner: it fires
            Assert.Equal(4, game.Get<int>("ammo"));

            game.Tap(701, 441);
            Assert.Equal(5, game.Get<int>("ammo"));
        }

        [Fact]
        public void ZombiePastLineEndsRoundWithNewBest()
        {
            StartAndKillOne();
            game.SpawnZombie();
            game.Zombies[0].position.Y = 410;
            game.Step();

            Assert.Equal("Menu", game.State);
            Assert.Equal(1, game.Get<int>("highscore"));
            Assert.Equal("1", SavedScore());
        }

        [Fact]
        public void BackPausesAndBackAgainEndsRound()
        {
            StartAndKillOne();
            game.SpawnZombie();
            Zombie zombie = game.Zombies[0];

            TestGame.HoldKeys(Keys.Escape); // held for several frames: one press
            game.Step();
            float y = zombie.position.Y;
            game.Step();
            game.Step();
            Assert.Equal("Playing", game.State);
            Assert.Equal(y, zombie.position.Y);

            TestGame.HoldKeys();
            game.Tap(10, 10);
            game.Step();
            Assert.True(zombie.position.Y > y);
            Assert.Equal(4, game.Get<int>("ammo")); // the tap that resumed fired nothing

            game.Back();
            game.Back();
            Assert.Equal("Menu", game.State);
            Assert.Equal(1, game.Get<int>("highscore"));
        }

        [Fact]
        public void BackOnMenuClosesProgram()
        {
            TestGame.HoldKeys(Keys.Escape);
            game.Run(); // returns only once the game exits
            TestGame.HoldKeys();
        }

        [Fact]
        public void NewBestLastsToNextStart()
        {
            StartAndKillOne();
            game.Back();
            game.Back();
            Restart();
            Assert.Equal(1, game.Get<int>("highscore"));

            game.Tap(400, 350); // a round with fewer kills leaves the best alone
            game.Back();
            game.Back();
            Restart();
            Assert.Equal(1, game.Get<int>("highscore"));
        }
    }
}
