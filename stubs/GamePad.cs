// Stand-in for the phone's Back button: each press of Escape is one press of Back, reported as
// Pressed by exactly one GetState call however long the key is held. The compiler takes this
// GamePad for Game1 in preference to MonoGame's, which reads only real game controllers.
namespace Microsoft.Xna.Framework.Input
{
    public static class GamePad
    {
        static bool escapeDown;

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            bool wasDown = escapeDown;
            escapeDown = Keyboard.GetState().IsKeyDown(Keys.Escape);
            if (escapeDown && !wasDown)
                return new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(Buttons.Back), new GamePadDPad());
            return GamePadState.Default;
        }
    }
}
