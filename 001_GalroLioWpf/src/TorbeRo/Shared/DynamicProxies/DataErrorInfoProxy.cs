using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;
using System.Linq;
using System.Reflection;

namespace TorbeRo.Shared.DynamicProxies
{
    /// <summary>
    /// Edit-and-validate wrapper around a plain object that views bind to by property name.
    /// Reads and writes go to the proxied object's properties; BeginEdit keeps their values so
    /// that CancelEdit can put them back. Validate runs the DataAnnotations attributes of each
    /// property (a dependent attribute gets the value of the property it depends on first).
    /// </summary>
    public class DataErrorInfoProxy : DynamicObject, IDataErrorInfo, IEditableObject, INotifyPropertyChanged
    {
        protected readonly Dictionary<string, string> _validationResults = new Dictionary<string, string>();
        private Dictionary<string, object> _savedValues;

        public DataErrorInfoProxy(object proxiedObject)
        {
            ProxiedObject = proxiedObject;
            if (proxiedObject is INotifyPropertyChanged notify)
                notify.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
        }

        public object ProxiedObject { get; }

        public bool IsEditing => _savedValues != null;

        public bool HasErrors => _validationResults.Count > 0;

        public string Error => string.Join(Environment.NewLine, _validationResults.Values);

        public string this[string columnName] => _validationResults.TryGetValue(columnName, out var error) ? error : null;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private IEnumerable<PropertyInfo> Properties =>
            ProxiedObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0);

        private PropertyInfo Property(string name) => ProxiedObject.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);

        public bool TryGetMember(string name, out object result)
        {
            var property = Property(name);
            result = property?.GetValue(ProxiedObject);
            return property != null;
        }

        public bool TrySetMember(string name, object value)
        {
            var property = Property(name);
            if (property == null || !property.CanWrite)
                return false;
            property.SetValue(ProxiedObject, value);
            if (!(ProxiedObject is INotifyPropertyChanged))
                OnPropertyChanged(name);
            return true;
        }

        public object GetMember(string name)
        {
            TryGetMember(name, out var result);
            return result;
        }

        public void SetMember(string name, object value)
        {
            TrySetMember(name, value);
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result) => TryGetMember(binder.Name, out result);

        public override bool TrySetMember(SetMemberBinder binder, object value) => TrySetMember(binder.Name, value);

        public override IEnumerable<string> GetDynamicMemberNames() => Properties.Select(p => p.Name);

        public void BeginEdit()
        {
            _savedValues = Properties.ToDictionary(p => p.Name, p => p.GetValue(ProxiedObject));
        }

        public void EndEdit()
        {
            _savedValues = null;
        }

        public void CancelEdit()
        {
            if (_savedValues == null)
                return;
            foreach (var saved in _savedValues)
                TrySetMember(saved.Key, saved.Value);
            _savedValues = null;
            _validationResults.Clear();
        }

        protected void AddValidationResult(string propertyName, string error)
        {
            _validationResults[propertyName] = error;
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Checks every property against its validation attributes; true when none fails.
        /// </summary>
        public virtual bool Validate()
        {
            _validationResults.Clear();
            foreach (var property in Properties)
            {
                var context = new ValidationContext(ProxiedObject) { MemberName = property.Name };
                var value = property.GetValue(ProxiedObject);
                foreach (var attribute in property.GetCustomAttributes<ValidationAttribute>(true))
                {
                    var dependentName = attribute.GetType().GetProperty("DependentProperty")?.GetValue(attribute) as string;
                    if (dependentName != null)
                        attribute.GetType().GetProperty("DependPropertyValue")?.SetValue(attribute, GetMember(dependentName));
                    var result = attribute.GetValidationResult(value, context);
                    if (result != ValidationResult.Success)
                    {
                        AddValidationResult(property.Name, result.ErrorMessage);
                        break;
                    }
                }
                OnPropertyChanged(property.Name);
            }
            return !HasErrors;
        }
    }
}
