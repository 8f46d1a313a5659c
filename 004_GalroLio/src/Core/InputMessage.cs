namespace Core
{
    /// <summary>
    /// Carries either mouse or keyboard data. Whichever field was not set stays null, and
    /// ProcessElement relies on that.
    /// </summary>
    public class InputMessage
    {
        public readonly MouseInputData MouseData;
        public readonly KeyboardInputData KeyboardData;

        public InputMessage(MouseInputData data)
        {
            MouseData = data;
        }

        public InputMessage(KeyboardInputData data)
        {
            KeyboardData = data;
        }
    }
}
