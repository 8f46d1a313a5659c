using System;
using GalroLio.CommonHelpers;
using Newtonsoft.Json;

namespace GalroLio.Common
{
    /// <summary>
    /// How a client joins a session where a user is logged on.
    /// </summary>
    public enum JoinSessionMode : byte
    {
        NoConfirmation,
        UserConfirmation,
        PinCodeOnly,
        MonitorAndControl
    }

    public static class JoinSessionModes
    {
        public static string GetDsc(JoinSessionMode mode) => mode switch
        {
            JoinSessionMode.NoConfirmation => "Without confirmation",
            JoinSessionMode.UserConfirmation => "With the user's confirmation",
            JoinSessionMode.PinCodeOnly => "With the PIN only",
            _ => "Monitor and control"
        };
    }

    /// <summary>
    /// Whether an unattended connection joins the logged-on user's session, and in which mode.
    /// </summary>
    [Serializable]
    public class UnattendedJoinSessionMode : ToAndFromString<UnattendedJoinSessionMode>
    {
        public bool IsSet;
        public JoinSessionMode Mode;

        [JsonIgnore]
        public bool DialogModeIsSet => IsSet && Mode == JoinSessionMode.UserConfirmation;

        [JsonIgnore]
        public bool PinModeIsSet => IsSet && Mode == JoinSessionMode.PinCodeOnly;

        public void Update(bool isSet, JoinSessionMode mode)
        {
            IsSet = isSet;
            Mode = mode;
        }

        public new static UnattendedJoinSessionMode FromString(string text) => FromStringNoNull(text, true);
    }
}
