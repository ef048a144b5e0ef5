/*
 * Declares plain data types for a list of location entries. Root is the envelope: it carries an
 * observable collection of LocationList items alongside an admin flag, a record count, an id, a
 * success flag and error fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace VelteVel.APIResponses
{
    public class InternalRigLocationResponse
    {
        /// <summary>
        /// A single entry of the list. It exposes a PropertyChanged event, but none of the
        /// auto-properties below raise it.
        /// </summary>
        public class LocationList : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raises PropertyChanged for the named property. The null-conditional call does
            /// nothing when no handler is attached.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            public int? id { get; set; }
            public string name { get; set; }
            public string RigTypeName { get; set; }
            public int? RigsTypeId { get; set; }
            public string createdBy { get; set; }
            public string SelectedRigTypes { get; set; }
            public DateTime createdOn { get; set; }
            public string modifiedBy { get; set; }
            public DateTime modifiedOn { get; set; }
            public int rigId { get; set; }
            public string RigTypes { get; set; }
            public string RigTypesId { get; set; }
            public string syncId { get; set; }
            public string SyncStatus { get; set; }

        }

        public class Root
        {
            /// <summary>
            /// Being an ObservableCollection, a bound view is notified when entries are added or
            /// removed, though not when an entry's own properties change.
            /// </summary>
            public ObservableCollection<LocationList> InternalRigLocationList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            /// <summary>
            /// Typed as object, so any JSON value or null fits here without a fixed shape.
            /// </summary>
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }


    }

}
