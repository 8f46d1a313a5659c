using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

#pragma warning disable CS0436 // Type conflicts with imported type

namespace GalroLio.Wpf.ViewModel.Attributes
{
    [Obfuscation(Feature = "renaming", Exclude = false, ApplyToMembers = true)]
    class RequiredDependAttribute : RequiredAttribute, IDependAttribute
    {
        public string DependentProperty { get; set; }
        public object TargetValue { get; set; }
        public object DependPropertyValue { get; set; }

        public RequiredDependAttribute(string dependentProperty, object targetValue) : base()
        {
            DependentProperty = dependentProperty;
            TargetValue = targetValue;
        }

        /// <summary>
        /// DependPropertyValue is never read from the validated object here, so it must be assigned
        /// before validation runs.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // get property through reflections
            var property = validationContext.ObjectType.GetProperty(DependentProperty);

            // The lookup only confirms that DependentProperty names a public property of the
            // validated type. An unknown name always fails.
            if (property != null)
            {
                // check value 
                if (TargetValue == null)
                {
                    // target value is not set
                    return new ValidationResult("TargetValue doesn't set");
                }

                // Compared as lower-cased text, so a target of true matches "True". Only on a
                // match does the required check apply.
                if (DependPropertyValue != null && DependPropertyValue.ToString().ToLower().Equals(TargetValue.ToString().ToLower()))
                {
                    // strings are Equals need to verify
                    ValidationResult valid = base.IsValid(value, validationContext);

                    if (valid != null && !string.IsNullOrWhiteSpace(valid.ErrorMessage))
                    {
                        return new ValidationResult(valid.ErrorMessage);
                    }
                }
            }
            else
            {
                return new ValidationResult(FormatErrorMessage(DependentProperty));
            }

            return ValidationResult.Success;
        }
    }
}
