/*
 * Base class for string-valued enumeration classes. Subclasses expose public static instances, and
 * each instance holds a value and an optional description. Equality and hashing use only the
 * value. GetAll finds members by reflecting over the subclass's own public static fields.
 * FromValue scans those members for a matching value and throws ApplicationException when none
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LiftingGear_Windows.enums
{
    [Serializable]
    public abstract class Enumeration
    {
        private readonly string _value;
        private readonly string _description;

        public string Value => _value;

        /// <summary>
        /// Falls back to the value when no description was given or it is blank.
        /// </summary>
        public string Description => string.IsNullOrWhiteSpace(_description) ? _value : _description;

        protected Enumeration()
        {
        }

        protected Enumeration(string value, string description = "")
        {
            _value = value;
            _description = description;
        }

        public override bool Equals(object obj)
        {
            var otherValue = obj as Enumeration;
            if (otherValue == null) return false;
            // Requires obj to be of this instance's runtime type or a subclass of it, so two
            // different enumeration types that share a value such as "1" are not equal.
            if (!GetType().IsInstanceOfType(obj))
            {
                return false;
            }
            var otherValues = otherValue.Value;
            return Value.Equals(otherValues);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public static bool operator ==(Enumeration lhs, Enumeration rhs)
        {
            // Two nulls compare equal. A non-null left side defers to Equals, which returns false
            // for a null right side.
            if (lhs is null) return rhs is null;

            return lhs.Equals(rhs);
        }

        public static bool operator !=(Enumeration lhs, Enumeration rhs) => !(lhs == rhs);

        public override string ToString()
        {
            return _value;
        }
        public string GetValue()
        {
            return _value;
        }
        public static IEnumerable<T> GetAll<T>() where T : Enumeration, new()
        {
            // Every public static field declared directly on T is cast to T, so any other public
            // static field on the subclass would make the cast throw. DeclaredOnly skips fields
            // inherited from base classes.
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly).Select(f => f.GetValue(null)).Cast<T>();
        }

        public static T FromValue<T>(string value) where T : Enumeration, new()
        {
            var matchingItem = Parse<T, string>(value, item => item.Value == value);
            return matchingItem;
        }

        private static T Parse<T, TK>(TK value, Func<T, bool> predicate) where T : Enumeration, new()
        {
            // Compares values with case-sensitive string equality, so "current" does not match a
            // member whose value is "Current".
            var matchingItem = GetAll<T>().FirstOrDefault(predicate);

            if (matchingItem == null)
            {
                var message = $"'{value}' is not a valid in {typeof(T)}";
                throw new ApplicationException(message);
            }
            return matchingItem;
        }
    }
}
