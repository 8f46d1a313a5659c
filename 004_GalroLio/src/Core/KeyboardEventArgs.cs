using System;

namespace Core
{
    /// <summary>
    /// Raised for local keyboard events. The payload field is public and can be changed.
    /// </summary>
    public class KeyboardEventArgs: EventArgs
    {
        public KeyboardEventData Payload;

        public KeyboardEventArgs(KeyboardEventData payload)
        {
            Payload = payload;
        }
    }
}
