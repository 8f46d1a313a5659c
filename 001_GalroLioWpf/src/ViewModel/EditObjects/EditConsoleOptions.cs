/*
 * Edit proxy for console options that runs the base proxy validation and then adds its own rule:
 * MaxItemsStringValue must parse to a positive integer.
 */
using System;
using System.Reflection;
using TorbeRo.Shared.DynamicProxies;

namespace GalroLio.Wpf.ViewModel.EditObjects
{
    /// <summary>
    /// Edit dynamic proxy for ConsoleOptions, adds IDataErrorInfo and INotifyPropertyChanged Support
    /// </summary>
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class EditConsoleOptions : DataErrorInfoProxy
    {
        public EditConsoleOptions(object proxiedObject) : base(proxiedObject)
        {

        }

        public override bool Validate()
        {
            var result = base.Validate();

            // Add local logic
            _validationResults.Remove("MaxItemsStringValue");
            // The earlier entry for this member was just removed, so a corrected value clears its
            // error. TryParse leaves maxItems at 0 on failure, so "", "abc" and "-5" are all
            // rejected, while "10" passes.
            Int32.TryParse((string)GetMember("MaxItemsStringValue"), out var maxItems);

            if (maxItems <= 0)
            {
                AddValidationResult("MaxItemsStringValue", Properties.Resources.strMaxItemsMustBeSpecified);
            }

            return result;
        }
    }
}
