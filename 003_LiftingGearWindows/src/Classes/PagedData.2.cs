/*
 * Describes one page of a paged list for binding: the page number, size and count, the 1-based
 * positions of its first and last item, whether more pages follow, and the page's items. Every
 * setter stores its value through the base class's SetProperty, passing the backing field by
 * reference.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.DataModel;
using System.Collections.Generic;

namespace LiftingGear_Windows.Classes
{
    public class PagedData: BaseModel
    {
        /// <summary>
        /// 1-based page number; Pagination sets it to 0 for an empty list.
        /// </summary>
        private int _index;
        private int _pageSize;
        private int _totalPages;
        private int _firstIndex;
        private int _lastIndex;
        private bool _hasMore;
        /// <summary>
        /// There is one payload field per item type: Pagination fills Data for inspection items and
        /// UTMData for UTM inspections, and leaves the other one null.
        /// </summary>
        private IEnumerable<ItemInspectionDataModel> _data;
        private IEnumerable<UTMInspDataModel> _utmdata;

        public int Index
        {
            get => _index;
            set => SetProperty(ref _index, value);
        }

        public int PageSize
        {
            get => _pageSize;
            set => SetProperty(ref _pageSize, value);
        }

        public int TotalPages
        {
            get => _totalPages;
            set => SetProperty(ref _totalPages, value);
        }

        public int FirstIndex
        {
            get => _firstIndex;
            set => SetProperty(ref _firstIndex, value);
        }

        public int LastIndex
        {
            get => _lastIndex;
            set => SetProperty(ref _lastIndex, value);
        }

        public bool HasMore
        {
            get => _hasMore;
            set => SetProperty(ref _hasMore, value);
        }

        public IEnumerable<ItemInspectionDataModel> Data
        {
            get => _data;
            set => SetProperty(ref _data, value);
        }
        public IEnumerable<UTMInspDataModel> UTMData
        {
            get => _utmdata;
            set => SetProperty(ref _utmdata, value);
        }




    }
}
