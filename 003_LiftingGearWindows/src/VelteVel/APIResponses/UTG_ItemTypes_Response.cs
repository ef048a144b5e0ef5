/*
 * Turns each row of a DataTable of item types into a UTG_ItemTypes object and collects them, in
 * row order, in the ItemTypes list of a new Root. MapDataTableToRoot reads fixed column names and
 * leaves every other Root member at its default, so Success stays false and Errors stays null.
 * Newtonsoft attributes on the item class control its JSON names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using Newtonsoft.Json;

namespace VelteVel.APIResponses
{
    public class UTG_ItemTypes_Response
    {

        /// <summary>
        /// A missing column makes the row indexer throw, and DBNull in an int, bool or date column
        /// makes Convert throw InvalidCastException. DBNull in a text column becomes an empty
        /// string. An empty table gives a Root with an empty list.
        /// </summary>
        public static Root MapDataTableToRoot(DataTable dataTable)
        {
            var utgItem = new Root
            {
                ItemTypes = new ObservableCollection<UTG_ItemTypes>()
            };
            foreach (DataRow row in dataTable.Rows)
            {

                var itemType = new UTG_ItemTypes
                {
                    Id = Convert.ToInt32(row["Id"]),
                    ItemTypeID = Convert.ToInt32(row["ItemTypeID"]),
                    Name = row["Name"].ToString(),
                    CategoryTypeId = Convert.ToInt32(row["CategoryTypeId"]),
                    CategoryId = Convert.ToInt32(row["CategoryId"]),
                    IsContainsSections = Convert.ToBoolean(row["IsContainsSections"]),
                    CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                    ModifiedOn = Convert.ToDateTime(row["ModifiedOn"]),
                    CreatedBy = row["CreatedById"].ToString(),
                    ModifiedBy = row["ModifiedById"].ToString(),
                    SyncId = row["SyncId"].ToString()
                };

                utgItem.ItemTypes.Add(itemType);
            }
            return utgItem;
        }

        /// <summary>
        /// PropertyChanged is declared, but no property setter here calls OnPropertyChanged.
        /// </summary>
        public class UTG_ItemTypes : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            /// <summary>
            /// Newtonsoft leaves Id out of the JSON.
            /// </summary>
            [JsonIgnore]
            public int Id { get; set; }
            public int ItemTypeID { get; set; }
            public string Name { get; set; }
            public int CategoryTypeId { get; set; }
            public int CategoryId { get; set; }
            /// <summary>
            /// IsUpdated is not filled from the table, so mapped items hold 0.
            /// </summary>
            public int IsUpdated { get; set; }
            public bool IsContainsSections { get; set; }
            public DateTime CreatedOn { get; set; }
            public DateTime ModifiedOn { get; set; }
            [JsonProperty("CreatedById")]
            public string CreatedBy { get; set; }
            [JsonProperty("ModifiedById")]
            public string ModifiedBy { get; set; }
            public string SyncId { get; set; }
        }


        public class Root
        {
            public ObservableCollection<UTG_ItemTypes> ItemTypes { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
