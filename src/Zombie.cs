/*
 * Models one zombie that walks straight down the screen, speeding up and growing as it descends,
 * and wobbles by flipping a small tilt. Game1 calls Update each playing frame, Intersects with the
 * frame's shot position, and Draw; all three use the shared Textures.Zombie size and a centre
 * origin, so position is the zombie's centre.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
 
namespace ZombieGame
{
    public class Zombie
    {
        public Vector2 position;
        public float scale;
        public float speed;
        public float rotation;
        public Vector2 origin;
 
        private float timer;
        Rectangle rectZombie;
 
        public Zombie(Vector2 position)
        {
            this.position = position;
            scale = 0.1f;
            speed = 0.05f;
            rotation = 0;
            origin = new Vector2(Textures.Zombie.Width / 2, Textures.Zombie.Height / 2);
        }
 
        public void Update(GameTime gameTime)
        {
            // Speed grows in proportion to scale; with scale 0.1 and a 33 ms step it gains 0.00033
            // pixels per ms.
            speed += gameTime.ElapsedGameTime.Milliseconds * scale / 10000f;
            // The timer adds the distance walked, so the tilt flips after each 5 pixels of travel.
            timer += gameTime.ElapsedGameTime.Milliseconds * speed;
 
            if (timer > 5)
            {
                if (rotation == 0.05f)
                    rotation = -0.05f;
                else
                    rotation = 0.05f;
                timer = 0;
            }
 
            position.Y += gameTime.ElapsedGameTime.Milliseconds * speed;
            // Lerp(0, b, y) equals b times y, so scale grows linearly with Y from 0 at the top;
            // the constructor's 0.1 lasts only until the first Update.
            scale = MathHelper.Lerp(0, 480 - Textures.Zombie.Height / 2, position.Y) / 100000;
        }
 
        public bool Intersects(Vector2 bullet)
        {
            rectZombie = new Rectangle((int)(position.X - origin.X * scale), (int)(position.Y - origin.Y * scale),
                      (int)(Textures.Zombie.Width * scale), (int)(Textures.Zombie.Height * scale));
            Rectangle rectBullet = new Rectangle((int)bullet.X, (int)bullet.Y, 1, 1);
 
            return rectBullet.Intersects(rectZombie);
        }
 
        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(Textures.Zombie, position, null, Color.White, rotation, origin, scale, SpriteEffects.None, 0);
        }
    }
}
