/*
 * Holds one page of inspection rows for binding: the 1-based page number, the page size, the page
 * count, the 1-based positions of the first and last rows shown, whether later pages exist, and
 * the rows themselves. Every setter goes through SetProperty from BaseModel. Pagination fills Data
 * for item inspections or UTMData for UTM rows, never both on one page.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.DataModel;
using System.Collections.Generic;

namespace LiftingGear_Windows.Classes
{
    public class PagedData : BaseModel
    {
        private int _index;
        private int _pageSize;
        private int _totalPages;
        private int _firstIndex;
        private int _lastIndex;

        private bool _hasMore;
        private IEnumerable<ItemInspectionDataModel> _data;
        private IEnumerable<UTMInspDataModel> _utmdata;

        public int Index { get => _index; set => SetProperty(ref _index, value); }
        public int PageSize { get => _pageSize; set => SetProperty(ref _pageSize, value); }
        public int TotalPages { get => _totalPages; set => SetProperty(ref _totalPages, value); }
        /// <summary>
        /// 1-based position of the row: page 2 at size 10 shows rows 11 to 20.
        /// </summary>
        public int FirstIndex { get => _firstIndex; set => SetProperty(ref _firstIndex, value); }
        public int LastIndex { get => _lastIndex; set => SetProperty(ref _lastIndex, value); }

        public bool HasMore { get => _hasMore; set => SetProperty(ref _hasMore, value); }
        public IEnumerable<ItemInspectionDataModel> Data { get => _data; set => SetProperty(ref _data, value); }
        public IEnumerable<UTMInspDataModel> UTMData { get => _utmdata; set => SetProperty(ref _utmdata, value); }

    }
}
