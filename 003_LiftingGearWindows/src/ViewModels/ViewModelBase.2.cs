/*
 * Base for view models that raise PropertyChanged through SetProperty, which assigns the field and
 * notifies listeners only when the new value differs under the type's default equality comparer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows;

namespace LiftingGear_Windows.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public Type VMType { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The return value reports whether the value changed, and CallerMemberName fills
        /// propertyName with the calling property's name.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, newValue))
            {
                field = newValue;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                return true;
            }
            return false;
        }
    }
}
