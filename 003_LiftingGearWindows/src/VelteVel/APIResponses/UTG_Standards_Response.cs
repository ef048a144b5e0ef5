/*
 * Plain data containers for a list of standards: Root pairs an observable Standards collection
 * with admin, record-count, id, success and error fields. Each UTG_Standards entry carries ids, a
 * name, audit fields, a sync id and integer update/delete markers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace VelteVel.APIResponses
{
    public class UTG_Standards_Response
    {
        public class UTG_Standards : INotifyPropertyChanged
        {
            /// <summary>
            /// Unlike the manufacturer entry, Id has no JsonIgnore here, so Newtonsoft.Json reads
            /// and writes it with the rest.
            /// </summary>
            public int Id { get; set; }
            public int StandardID { get; set; }
            public int Standardtypeid { get; set; }

            public string Name { get; set; }

            public int ItemtypeID { get; set; }
            /// <summary>
            /// Non-nullable DateTime: a missing JSON value leaves DateTime.MinValue rather than
            /// null.
            /// </summary>
            public DateTime CreatedOn { get; set; }
            public DateTime ModifiedOn { get; set; }
            public string CreatedBy { get; set; }
            public string ModifiedBy { get; set; }
            public string SyncId { get; set; }
            /// <summary>
            /// IsUpdated and IsDeleted are ints, not bools, so any integer from the data is kept as
            /// it comes.
            /// </summary>
            public int IsUpdated { get; set; }
            public int IsDeleted { get; set; }

            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public class Root
        {
            /// <summary>
            /// Populated by property name, so the JSON key must match Standards for the list to
            /// fill; otherwise it stays null.
            /// </summary>
            public ObservableCollection<UTG_Standards> Standards { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }


        }
    }
}
