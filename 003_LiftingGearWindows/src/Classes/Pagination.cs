/*
 * Splits an already sorted list into fixed-size pages and describes each page as a PagedData.
 * Paginate or UTMPaginate builds the starting page. The extension methods then move to the first,
 * last, next or previous page. They take PageSize, and for next and previous also Index, from the
 * given PagedData and recount the list passed in, so callers must pass the same sorted list each
 * time. Every method exists twice, one filling Data and one filling UTMData. Page numbers are
 * 1-based, and each page's rows are a deferred Skip/Take query over the list.
 */
using LiftingGear_Windows.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LiftingGear_Windows.Classes
{
    public static class Pagination
    {
        /// <summary>
        /// Clamps pageIndex into the range 1 to the page count, so an out-of-range request lands on
        /// the first or last page. For example, 25 items with pageSize 10 and pageIndex 5 give 3
        /// pages. The request is clamped to page 3, which skips 20 rows and shows rows 21 to 25
        /// with HasMore false.
        /// </summary>
        public static PagedData Paginate(IEnumerable<ItemInspectionDataModel> sortedList, int pageSize, int pageIndex = 1)
        {
            // pageindex = actual page index, not the enumerable item index. 
            // i.e. default to pass "2" would actually start paging from 2nd index
            int itemsCount = sortedList.Count();

            // An empty list returns page 0 of 0, leaves FirstIndex and LastIndex at 0, and uses
            // the empty list itself as Data.
            if (itemsCount == 0)
            {
                var emptyResult = new PagedData()
                {
                    Index = 0,
                    PageSize = pageSize,
                    TotalPages = 0,
                    HasMore = false,
                    Data = sortedList
                };
                return emptyResult;
            }

            // determine how many pages are available
            var totalPages = (int)Math.Ceiling((decimal)itemsCount / (decimal)pageSize);

            // bounds check the page index param
            if (pageIndex < 1)
                pageIndex = 1;
            // This runs once the page count is known; a pageSize of 0 has already thrown
            // DivideByZeroException in the decimal division above.
            if (pageIndex > totalPages)
                pageIndex = totalPages;

            // calculate splice position in the enumerable and the first/last item positions
            int firstIndex = (pageIndex - 1) * pageSize;
            // For page 2 of size 10, firstIndex is 10 and lastIndex is 20, which the result
            // reports as rows 11 to 20.
            int lastIndex = firstIndex + pageSize;

            IEnumerable<ItemInspectionDataModel> data = sortedList.Skip(firstIndex).Take(pageSize);
            // On the last page LastIndex becomes itemsCount, so a partial page reports its real
            // end instead of firstIndex + pageSize.
            return new PagedData()
            {
                Index = pageIndex,
                PageSize = pageSize,
                TotalPages = totalPages,
                FirstIndex = firstIndex + 1,
                LastIndex = pageIndex == totalPages ? itemsCount : lastIndex,
                Data = data,
                HasMore = pageIndex < totalPages
            };
        }

        /// <summary>
        /// Rebuilds page 1 from the list. The page count is the item count divided by PageSize,
        /// rounded to two decimals and then rounded up: 25 items at 10 gives 2.50, so 3 pages.
        /// </summary>
        public static PagedData GetFirstPage(this PagedData data, IEnumerable<ItemInspectionDataModel> sortedList)
        {
            var itemsCount = sortedList.Count();
            var totalPag = Math.Round(((decimal)itemsCount / (decimal)data.PageSize), 2);
            var totalPages = (int)Math.Ceiling(totalPag);

            // pageIndex is 0-based inside this method; Index adds 1 to report page 1.
            var pageIndex = 0;
            int firstIndex = pageIndex * data.PageSize;
            int lastIndex = firstIndex + data.PageSize;

            var pageList = sortedList.Skip(firstIndex).Take(data.PageSize);

            // HasMore is true only when there are more rows than one page holds. LastIndex becomes
            // itemsCount when there is at most one page, so 7 items at 10 show rows 1 to 7.
            return new PagedData()
            {
                Index = pageIndex + 1,
                PageSize = data.PageSize,
                Data = pageList,
                HasMore = (itemsCount) > ((pageIndex + 1) * data.PageSize),
                TotalPages = totalPages,
                FirstIndex = firstIndex + 1,
                LastIndex = (pageIndex + 1) >= (totalPages) ? itemsCount : lastIndex
            };
        }

        /// <summary>
        /// Jumps to the final page: 25 items at 10 give page 3, which skips 20 rows and shows rows
        /// 21 to 25.
        /// </summary>
        public static PagedData GetLastPage(this PagedData data, IEnumerable<ItemInspectionDataModel> sortedList)
        {
            var itemsCount = sortedList.Count();
            var totalPag = Math.Round(((decimal)itemsCount / (decimal)data.PageSize), 2);
            var totalPages = (int)Math.Ceiling(totalPag);

            var pageIndex = totalPages;
            int firstIndex = (pageIndex - 1) * data.PageSize;
            int lastIndex = firstIndex + data.PageSize;

            var pageList = sortedList.Skip(firstIndex).Take(data.PageSize);

            // Because pageIndex equals totalPages, the LastIndex condition always holds and
            // LastIndex is itemsCount; HasMore is fixed to false.
            return new PagedData()
            {
                Index = pageIndex,
                PageSize = data.PageSize,
                Data = pageList,
                HasMore = false,
                TotalPages = totalPages,
                FirstIndex = firstIndex + 1,
                LastIndex = (pageIndex + 1) >= (totalPages) ? itemsCount : lastIndex
            };
        }

        /// <summary>
        /// Returns null when data is already on the last page, which leaves the caller on its
        /// current page.
        /// </summary>
        public static PagedData GetNextPage(this PagedData data, IEnumerable<ItemInspectionDataModel> sortedList)
        {
            var itemsCount = sortedList.Count();
            var totalPag = Math.Round(((decimal)itemsCount / (decimal)data.PageSize), 2);
            var totalPages = (int)Math.Ceiling(totalPag);
            var pageIndex = data.Index;
            if (pageIndex == totalPages) return null;

            // Index is 1-based, so Index * PageSize is the offset of the following page: from page
            // 1 at size 10 this skips 10 rows and shows rows 11 to 20.
            int firstIndex = pageIndex * data.PageSize;
            int lastIndex = firstIndex + data.PageSize;

            var pageList = sortedList.Skip(firstIndex).Take(data.PageSize);

            // HasMore compares the item count with the end of the new page: 25 items and new page
            // 2 of size 10 give 25 > 20, so true. LastIndex switches to itemsCount when the new
            // page is the last one.
            return new PagedData()
            {
                Index = pageIndex + 1,
                PageSize = data.PageSize,
                Data = pageList,
                HasMore = (itemsCount) > ((pageIndex + 1) * data.PageSize),
                TotalPages = totalPages,
                FirstIndex = firstIndex + 1,
                LastIndex = (pageIndex + 1) == (totalPages) ? itemsCount : lastIndex
            };
        }

        /// <summary>
        /// Returns null on page 1; otherwise steps back one page. From page 3 at size 10 the new
        /// page is 2, which skips 10 rows and shows rows 11 to 20.
        /// </summary>
        public static PagedData GetPreviousPage(this PagedData data, IEnumerable<ItemInspectionDataModel> sortedList)
        {
            var itemsCount = sortedList.Count();
            var totalPag = Math.Round(((decimal)itemsCount / (decimal)data.PageSize), 2);
            var totalPages = (int)Math.Ceiling(totalPag);

            var pageIndex = data.Index;
            if (pageIndex == 1) return null;

            pageIndex--;

            int firstIndex = ((pageIndex) - 1) * data.PageSize;
            int lastIndex = firstIndex + data.PageSize;

            var pageList = sortedList.Skip(firstIndex).Take(data.PageSize);
            // LastIndex is not capped at itemsCount: while the item count is unchanged, any page
            // that comes before another page is full.
            return new PagedData()
            {
                Index = pageIndex,
                PageSize = data.PageSize,
                Data = pageList,
                HasMore = pageIndex < totalPages,
                TotalPages = totalPages,
                FirstIndex = firstIndex + 1,
                LastIndex = lastIndex
            };
        }


        /// <summary>
        /// Always builds page 1 of the UTM list; unlike Paginate it takes no page number. For
        /// example, 7 items at size 10 give 1 page, rows 1 to 7, and HasMore false.
        /// </summary>
        public static PagedData UTMPaginate(IEnumerable<UTMInspDataModel> sortedList, int pageSize)
        {

            int itemsCount = sortedList.Count();

            // An empty list returns page 0 of 0 with the empty list as UTMData.
            if (itemsCount == 0)
            {
                var emptyResult = new PagedData()
                {
                    Index = 0,
                    PageSize = pageSize,
                    TotalPages = 0,
                    HasMore = false,
                    UTMData = sortedList
                };
                return emptyResult;
            }

            var totalPag = Math.Round(((decimal)itemsCount / (decimal)pageSize), 2);
            var totalPages = (int)Math.Ceiling(totalPag);

            int firstIndex = 0;

            // firstIndex is 0, so the Skip skips nothing; LastIndex is itemsCount when there is a
            // single page and pageSize otherwise.
            var data = new PagedData()
            {
                Index = 1,
                PageSize = pageSize,
                TotalPages = totalPages,
                FirstIndex = firstIndex + 1,
                LastIndex = totalPages == 1 ? itemsCount : pageSize,
                HasMore = totalPages > 1,
                UTMData = sortedList.Skip(firstIndex * pageSize).Take(pageSize)
            };

            return data;

        }

        /// <summary>
        /// Same steps as GetFirstPage, filling UTMData instead of Data.
        /// </summary>
        public static PagedData GetUTMFirstPage(this PagedData data, IEnumerable<UTMInspDataModel> sortedList)
        {

            var itemsCount = sortedList.Count();
            var totalPag = Math.Round(((decimal)itemsCount / (decimal)data.PageSize), 2);
            var totalPages = (int)Math.Ceiling(totalPag);

            var pageIndex = 0;
            int firstIndex = pageIndex * data.PageSize;
            int lastIndex = firstIndex + data.PageSize;

            var pageList = sortedList.Skip(firstIndex).Take(data.PageSize);

            return new PagedData()
            {
                Index = pageIndex + 1,
                PageSize = data.PageSize,
                UTMData = pageList,
                HasMore = (itemsCount) > ((pageIndex + 1) * data.PageSize),
                TotalPages = totalPages,
                FirstIndex = firstIndex + 1,
                LastIndex = (pageIndex + 1) >= (totalPages) ? itemsCount : lastIndex
            };
        }

        /// <summary>
        /// Same steps as GetLastPage, filling UTMData; LastIndex is always itemsCount.
        /// </summary>
        public static PagedData GetUTMLastPage(this PagedData data, IEnumerable<UTMInspDataModel> sortedList)
        {
            var itemsCount = sortedList.Count();
            var totalPag = Math.Round(((decimal)itemsCount / (decimal)data.PageSize), 2);
            var totalPages = (int)Math.Ceiling(totalPag);

            var pageIndex = totalPages;
            int firstIndex = (pageIndex - 1) * data.PageSize;
            int lastIndex = firstIndex + data.PageSize;

            var pageList = sortedList.Skip(firstIndex).Take(data.PageSize);

            return new PagedData()
            {
                Index = pageIndex,
                PageSize = data.PageSize,
                UTMData = pageList,
                HasMore = false,
                TotalPages = totalPages,
                FirstIndex = firstIndex + 1,
                LastIndex = (pageIndex + 1) >= (totalPages) ? itemsCount : lastIndex
            };
        }

        /// <summary>
        /// Same steps as GetNextPage: returns null on the last page, otherwise the page after
        /// Index.
        /// </summary>
        public static PagedData GetUTMNextPage(this PagedData data, IEnumerable<UTMInspDataModel> sortedList)
        {
            var itemsCount = sortedList.Count();
            var totalPag = Math.Round(((decimal)itemsCount / (decimal)data.PageSize), 2);
            var totalPages = (int)Math.Ceiling(totalPag);
            var pageIndex = data.Index;
            if (pageIndex == totalPages) return null;

            int firstIndex = pageIndex * data.PageSize;
            int lastIndex = firstIndex + data.PageSize;

            var pageList = sortedList.Skip(firstIndex).Take(data.PageSize);

            return new PagedData()
            {
                Index = pageIndex + 1,
                PageSize = data.PageSize,
                UTMData = pageList,
                HasMore = (itemsCount) > ((pageIndex + 1) * data.PageSize),
                TotalPages = totalPages,
                FirstIndex = firstIndex + 1,
                LastIndex = (pageIndex + 1) == (totalPages) ? itemsCount : lastIndex
            };
        }

        /// <summary>
        /// Same steps as GetPreviousPage: returns null on page 1, otherwise the page before Index,
        /// with LastIndex not capped.
        /// </summary>
        public static PagedData GetUTMPreviousPage(this PagedData data, IEnumerable<UTMInspDataModel> sortedList)
        {
            var itemsCount = sortedList.Count();
            var totalPag = Math.Round(((decimal)itemsCount / (decimal)data.PageSize), 2);
            var totalPages = (int)Math.Ceiling(totalPag);

            var pageIndex = data.Index;
            if (pageIndex == 1) return null;

            pageIndex--;

            int firstIndex = ((pageIndex) - 1) * data.PageSize;
            int lastIndex = firstIndex + data.PageSize;

            var pageList = sortedList.Skip(firstIndex).Take(data.PageSize);
            return new PagedData()
            {
                Index = pageIndex,
                PageSize = data.PageSize,
                UTMData = pageList,
                HasMore = pageIndex < totalPages,
                TotalPages = totalPages,
                FirstIndex = firstIndex + 1,
                LastIndex = lastIndex
            };
        }
    }
}
