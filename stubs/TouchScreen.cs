// Stand-in for the phone's touch screen: the left mouse button is the finger. MonoGame DesktopGL
// never fills TouchPanel, so this feeds MonoGame's own TouchPanel the press (Pressed), the hold
// (Moved) and the release (Released) at the pointer's position, and Game1 reads them through
// TouchPanel.GetState() as on the phone.
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace ZombieGame
{
    public class TouchScreen : GameComponent
    {
        static readonly MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.Static | BindingFlags.NonPublic,
            null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);
        bool fingerDown;

        public TouchScreen(Game game) : base(game)
        { }

        public static void Touch(int id, TouchLocationState state, Vector2 position)
        {
            addEvent.Invoke(null, new object[] { id, state, position });
        }

        public override void Update(GameTime gameTime)
        {
            MouseState mouse = Mouse.GetState();
            bool down = mouse.LeftButton == ButtonState.Pressed;
            if (down || fingerDown)
                Touch(1, !fingerDown ? TouchLocationState.Pressed : down ? TouchLocationState.Moved : TouchLocationState.Released,
                    new Vector2(mouse.X, mouse.Y));
            fingerDown = down;
        }
    }
}
