using System;
using System.Collections.Generic;
using System.Linq;
using GalroLio.CommonHelpers;
using Newtonsoft.Json;

namespace GalroLio.Common
{
    public enum InvitationType : byte
    {
        Normal,
        Peer,
        Meeting,
        MeetingPerpetual
    }

    /// <summary>
    /// An invitation to this machine (a session or a meeting) as the engine issues and resolves it.
    /// An invitation id is 12 letters and digits, shown as XXXX-XXXX-XXXX; a meeting id is 10 digits,
    /// shown as 123-456-7890 (a server id has 9). The link that is handed out ends with the id.
    /// </summary>
    [Serializable]
    public class Invitation : ToAndFromString<Invitation>
    {
        public const string LinkBase = "https://www.vendor.example/invitation/";
        internal const int InvitationIdLength = 12;
        private const int MeetingIdLength = 10;
        internal const string InvitationIdChars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        public string Id;
        public InvitationType Type;
        public DateTime? StartDate;
        public DateTime? EndDate;

        public Invitation()
        {
        }

        public Invitation(InvitationType type, string id)
        {
            Type = type;
            Id = id;
        }

        [JsonIgnore]
        public bool IsMeeting => Type == InvitationType.Meeting || Type == InvitationType.MeetingPerpetual;

        [JsonIgnore]
        public bool IsMeetingSet => IsMeeting && !string.IsNullOrEmpty(Id);

        /// <summary>
        /// The id when this is a meeting, else null (a chat id then names the server only).
        /// </summary>
        [JsonIgnore]
        public string MeetingId => IsMeeting ? Id : null;

        [JsonIgnore]
        public string Link => LinkBase + Id;

        public override bool Equals(object obj) => obj is Invitation other && other.Type == Type && other.Id == Id;

        public override int GetHashCode() => HashCode.Combine(Type, Id);

        /// <summary>
        /// The id from a link or a typed id: what follows the last '/' or '=', without spaces and
        /// dashes, in upper case; null for an empty text.
        /// </summary>
        public static string ExtractIdFromLink(string link)
        {
            if (string.IsNullOrWhiteSpace(link))
                return null;
            var text = link.Trim();
            var start = text.LastIndexOfAny(new[] { '/', '=' });
            if (start >= 0)
                text = text.Substring(start + 1);
            return new string(text.Where(c => c != '-' && !char.IsWhiteSpace(c)).ToArray()).ToUpperInvariant();
        }

        public static bool IsInvitationId(string id) =>
            id != null && id.Length == InvitationIdLength && id.All(c => InvitationIdChars.IndexOf(c) >= 0);

        public static bool IsMeetingId(string id)
        {
            id = ExtractIdFromLink(id);
            return id != null && id.Length == MeetingIdLength && id.All(char.IsDigit);
        }

        /// <summary>
        /// Null when the link or id holds an invitation id, else the error to show.
        /// </summary>
        public static string ValidateInvitationId(string link) =>
            IsInvitationId(ExtractIdFromLink(link)) ? null : "The invitation link or ID is not valid.";

        public static string ValidateMeetingId(string link) =>
            IsMeetingId(link) ? null : "The meeting ID is not valid.";

        /// <summary>
        /// "1234567890" (or "123-4567 890") as "123-456-7890"; any other text as it is.
        /// </summary>
        public static string FormatMeetingId(string meetingId) =>
            IsMeetingId(meetingId) && ExtractIdFromLink(meetingId) is var id
                ? id.Substring(0, 3) + "-" + id.Substring(3, 3) + "-" + id.Substring(6)
                : meetingId;
    }

    /// <summary>
    /// An invitation this machine handed out, kept in the settings until it expires or is deleted.
    /// </summary>
    public class RaInvitationConfigInfo
    {
        public string Id { get; set; }
        public InvitationType Type { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        [JsonIgnore]
        public string Link => Invitation.LinkBase + Id;

        [JsonIgnore]
        public bool Expired => EndDate.HasValue && EndDate.Value < DateTime.Now;
    }

    /// <summary>
    /// ServerConfig.LastInvitationsList: the invitations handed out, by id.
    /// </summary>
    public class RaInvitationsConfigList
    {
        public List<RaInvitationConfigInfo> Items { get; set; } = new List<RaInvitationConfigInfo>();

        public RaInvitationConfigInfo GetItem(Invitation invitation) =>
            invitation == null ? null : Items.FirstOrDefault(item => item.Id == invitation.Id);

        /// <summary>
        /// Keeps the invitation (replacing one of the same id) and drops the expired ones.
        /// </summary>
        public RaInvitationConfigInfo Add(Invitation invitation)
        {
            Items.RemoveAll(item => item.Expired || item.Id == invitation.Id);
            var info = new RaInvitationConfigInfo
            {
                Id = invitation.Id, Type = invitation.Type, StartDate = invitation.StartDate, EndDate = invitation.EndDate
            };
            Items.Add(info);
            return info;
        }

        public void Remove(RaInvitationConfigInfo item) => Items.Remove(item);
    }
}
