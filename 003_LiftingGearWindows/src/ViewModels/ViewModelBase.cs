/*
 * Base for view models that raise PropertyChanged through SetProperty; VMType is a settable Type
 * with no behaviour here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace LiftingGear_Windows.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public Type VMType { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Assigns and raises PropertyChanged only when the default equality comparer sees a
        /// change, and returns whether it did; the property name defaults to the caller's name.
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
