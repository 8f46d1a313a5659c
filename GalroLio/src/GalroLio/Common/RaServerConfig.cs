using System.Linq;

namespace GalroLio.Common
{
    /// <summary>
    /// The server settings that the app's options pages edit, and the checks of a computer id
    /// (nine digits, as GenerateNewId makes; shown in groups of three).
    /// </summary>
    public partial class RaServerConfig
    {
        public const int IdLength = 9;

        /// <summary>
        /// Whether a connected client gets control of the mouse and keyboard at once.
        /// </summary>
        public bool DefaultClientControlEnabled { get; set; }
        public bool ResetRsaPublicKeyAfterManagedSession { get; set; }
        public InactivityConfig DisconnectIfInactiveConfig { get; set; } = new InactivityConfig();

        // The main window's mode (meeting, or controlling another computer) and its invitations.
        public bool MeetingMode { get; set; }
        public bool ControlRemoteComputer { get; set; } = true;
        public int InvitationLifetime { get; set; } = 1;
        public TimeUnits.TimeUnitsEnum InvitationLifetimeUnits { get; set; } = TimeUnits.TimeUnitsEnum.Days;

        /// <summary>
        /// Close the app once its incoming connections are over.
        /// </summary>
        public bool DefaultShutdownAppOnInConnectionsTerminate { get; set; }

        public static string NormalizeId(string id) => id == null ? null : new string(id.Where(c => !char.IsWhiteSpace(c) && c != '-').ToArray());

        public static bool IsValidId(string id) => IsValidId(id, out _);

        public static bool IsValidId(string id, out string error)
        {
            var normalized = NormalizeId(id);
            error = null;
            if (string.IsNullOrEmpty(normalized))
                error = "The ID is not specified.";
            else if (normalized.Length != IdLength || !normalized.All(char.IsDigit))
                error = $"The ID must consist of {IdLength} digits.";
            return error == null;
        }

        /// <summary>
        /// "123456789" as "123 456 789"; other text as it is.
        /// </summary>
        public static string FormatId(string id)
        {
            var normalized = NormalizeId(id);
            if (!IsValidId(normalized))
                return id;
            return $"{normalized.Substring(0, 3)} {normalized.Substring(3, 3)} {normalized.Substring(6)}";
        }

        /// <summary>
        /// A valid id of another computer.
        /// </summary>
        public bool IsValidRemoteId(string id, out string error)
        {
            if (!IsValidId(id, out error))
                return false;
            if (NormalizeId(id) == Id)
            {
                error = "This is the ID of this computer.";
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Disconnect a client after this many minutes without input.
    /// </summary>
    public class InactivityConfig
    {
        public bool Enabled { get; set; }
        public int Minutes { get; set; } = 30;
    }
}
