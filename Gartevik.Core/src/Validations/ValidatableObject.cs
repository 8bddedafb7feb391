/*
 * Pairs a value with a list of validation rules and the outcome of the last check, raising
 * PropertyChanged so bound views refresh. Validate runs every rule against the current Value,
 * collects the messages of the failing rules into Errors and sets IsValid from whether any failed.
 * Setting Value does not validate by itself, so callers must call Validate to refresh Errors and
 * IsValid.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Gartevik.Core.Validations
{
    public class ValidatableObject<T> : IValidity, INotifyPropertyChanged
    {
        private readonly List<IValidationRule<T>> _validations;
        private List<string> _errors;
        private T _value;
        private bool _isValid;

        /// <summary>
        /// Callers add rules to this same list instance; it is never replaced.
        /// </summary>
        public List<IValidationRule<T>> Validations => _validations;
        public List<string> Errors
        {
            get => _errors;
            set
            {
                _errors = value;
                OnPropertyChanged("Errors");
            }
        }

        public T Value
        {
            get => _value;
            // PropertyChanged is raised on every set, even when the value is unchanged.
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }
        public bool IsValid
        {
            get => _isValid;
            set
            {
                _isValid = value; 
                OnPropertyChanged("IsValid");
            }
        }

        public ValidatableObject()
        {
            // Starts valid, so a fresh object reports no errors before its first Validate.
            _isValid = true;
            _errors = new List<string>();
            _validations = new List<IValidationRule<T>>();
        }

        public bool Validate()
        {
            // The old list is emptied before being replaced, so anything still holding it sees it
            // empty.
            Errors.Clear();

            // ToList below runs each rule once. For example, the rules [not-empty, email] on ""
            // both fail, giving two messages and IsValid false. With no rules, Errors is empty and
            // IsValid is true.
            var errors = _validations.Where(v => !v.Check(Value))
                                     .Select(v => v.ValidationMessage);

            Errors = errors.ToList();
            IsValid = !Errors.Any();

            return IsValid;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters pass their names explicitly, so CallerMemberName only applies when a caller
        /// omits the argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
