using System;
using System.Collections.Generic;
using System.Linq;
using GalroLio.CommonHelpers;
using Newtonsoft.Json.Linq;

namespace GalroLio.Common
{
    /// <summary>
    /// A peer's product version and the features it announces.
    /// </summary>
    [Serializable]
    public class RaVersionInfo : ToAndFromString<RaVersionInfo>
    {
        public string Application = string.Empty;
        public List<VersionFeatures> Features = new List<VersionFeatures>();

        /// <summary>
        /// The version of the sound protocol the peer speaks; 0: none (older peers send no sound).
        /// </summary>
        public int Sound;

        public RaVersionInfo()
        {
        }

        /// <summary>
        /// With current, this build's version and every feature it has.
        /// </summary>
        public RaVersionInfo(bool current)
        {
            if (!current) return;
            Application = RaConfigStatic.ProductVersion?.ToString() ?? string.Empty;
            Features = Enum.GetValues<VersionFeatures>().ToList();
            Sound = 1;
        }

        public bool Supports(VersionFeatures feature) => Features != null && Features.Contains(feature);

        public bool Supports2Fa(RaSystemId systemId) => Supports(VersionFeatures.TwoFactorAuthentication);

        public bool SupportsSwitchRolesGeneral(RaSystemId systemId) => Supports(VersionFeatures.SwitchRolesGeneral);

        /// <summary>
        /// The systems whose app the viewer can update from here (those with an installer of their
        /// own: Windows and the macOS builds).
        /// </summary>
        public bool SupportsServerUpdate(RaSystemId systemId) =>
            systemId is RaSystemId.Windows or RaSystemId.MacV1 or RaSystemId.MacV2 or RaSystemId.MacArm or RaSystemId.MacArmV2;

        /// <summary>
        /// A peer that sent its version without a feature list gets the V* features that its version
        /// reaches.
        /// </summary>
        public static RaVersionInfo FromStringWithFeaturesResolve(string text, RaSystemId systemId)
        {
            var info = FromString(text);
            if (info == null || info.Features?.Count > 0 || !System.Version.TryParse(info.Application, out var version)) return info;
            info.Features = Enum.GetValues<VersionFeatures>()
                                .Where(f => f.ToString().StartsWith("V") && version >= System.Version.Parse(f.ToString().Substring(1).Replace('_', '.')))
                                .ToList();
            return info;
        }

        public JObject ToJObject() => JObject.FromObject(this);
    }
}
