/*
 * Two validation attributes that accept a value only when the base required check passes, the
 * value is a non-blank string, and the trimmed text passes FileSystem.IsValidPath. The first
 * attribute builds on RequiredAttribute. The second builds on RequiredDependAttribute and passes a
 * dependent property name and target value to that base.
 */
namespace GalroLio.Wpf.ViewModel.Attributes
{
    using System.Reflection;
    using System.ComponentModel.DataAnnotations;
    using static GalroLio.CommonHelpers.CommonOsObjects;

    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class PathExistAttribute : RequiredAttribute
    {
        public override bool IsValid(object value)
        {
            if (!base.IsValid(value)) return false;
            // A non-string value becomes null through the as cast and fails the next check, even
            // if the base accepted it.
            var str = value as string;
            if (string.IsNullOrWhiteSpace(str)) return false;
            // Trimming first means a path such as " C:\Temp " is checked as "C:\Temp".
            return FileSystem.IsValidPath(str.Trim());
        }
    }

    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    internal class PathExistDependAttribute : RequiredDependAttribute, IDependAttribute
    {
        public PathExistDependAttribute(string dependentProperty, object targetValue) : base(dependentProperty, targetValue)
        {
        }

        public override bool IsValid(object value)
        {
            if (!base.IsValid(value)) return false;
            var str = value as string;
            if (string.IsNullOrWhiteSpace(str)) return false;
            return FileSystem.IsValidPath(str.Trim());
        }
    }
}
