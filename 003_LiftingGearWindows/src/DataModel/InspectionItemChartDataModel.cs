using DORVERIX.Entities;

namespace LiftingGear_Windows.DataModel
{
    /// <summary>
    /// One slice of a dashboard pie: a category and how many items it holds.
    /// </summary>
    public class InspectionItemChartDataModel : BaseModel
    {
        private string _categoryName;
        private double _totalItems;

        public string CategoryName
        {
            get { return _categoryName; }
            set { SetProperty(ref _categoryName, value); }
        }
        public double TotalItems
        {
            get { return _totalItems; }
            set { SetProperty(ref _totalItems, value); }
        }
    }
}
