using System.ComponentModel.DataAnnotations;

namespace GalroLio.Wpf.ViewModel.Attributes
{
    class RangeVerificationAttribute : RequiredAttribute
    {
        public int RangeMin { get; set; }
        public int RangeMax { get; set; }

        public RangeVerificationAttribute(int rangeMin, int rangeMax) : base()
        {
            RangeMax = rangeMax;
            RangeMin = rangeMin;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            int number;
            // A null or non-numeric string passes. A parsed number fails when it is below RangeMin or
            // above RangeMax, so "7" with RangeMax 5 fails.
            if (int.TryParse((string)value, out number))
            {
                if (number < RangeMin || number > RangeMax)
                {
                    return new ValidationResult(ErrorMessageString); ;
                }
            }
            return ValidationResult.Success;
        }
    }
}
