/*
 * Plain data containers for a manufacturer list: Root pairs an observable list of UTG_Manufactures
 * entries with admin, record-count, id, success and error fields, and each entry holds one
 * manufacturer's ids, name and sync id.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace VelteVel.APIResponses
{
    public  class UTG_Manufacturer_Response
    {
        public class UTG_Manufactures : INotifyPropertyChanged
        {
            /// <summary>
            /// Newtonsoft.Json skips Id both when serializing and when deserializing, so after a
            /// parse it stays 0 unless code sets it.
            /// </summary>
            [Newtonsoft.Json.JsonIgnore()]
            public int Id { get; set; }
            public int ManufactureId { get; set; }
            public int ItemtypeId { get; set; }

            public string ManufactureName { get; set; }
            public string SyncId { get; set; }

            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public class Root
        {
            /// <summary>
            /// ObservableCollection raises change notifications as items are added or removed, so
            /// bound lists can follow edits.
            /// </summary>
            public ObservableCollection<UTG_Manufactures> ManufactureList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }


        }
    }
}
