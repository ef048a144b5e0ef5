using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Base of every entity model: change notification and the sync fields shared by the local
    /// rows (SyncId, IsUpdated, IsDeleted).
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _syncId;
        private int _isUpdated;
        private int _isDeleted;

        public string SyncId
        {
            get { return _syncId; }
            set { SetProperty(ref _syncId, value); }
        }

        public int IsUpdated
        {
            get { return _isUpdated; }
            set { SetProperty(ref _isUpdated, value); }
        }

        public int IsDeleted
        {
            get { return _isDeleted; }
            set { SetProperty(ref _isDeleted, value); }
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged; returns false, and raises nothing, when the
        /// value is unchanged.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
