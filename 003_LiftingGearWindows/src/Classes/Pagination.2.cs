/*
 * Splits an already sorted list into fixed-size pages and describes each page as a PagedData.
 * Paginate (inspection items) or UTMPaginate (UTM inspections) builds the first result. The
 * extension methods then take that PagedData and the sorted list to move to the first, last, next
 * or previous page, reading only its PageSize and, for next and previous, its Index. Each call
 * recounts the list and recomputes the page count, so passing the same list each time keeps page
 * numbers consistent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiftingGear_Windows.DataModel;


namespace LiftingGear_Windows.Classes
{
    public static class Pagination
    {
        /// <summary>
        /// Returns the page at pageIndex (1-based) and clamps out-of-range requests to the first or
        /// last page. For a non-empty list pageSize must be non-zero, since the decimal division
        /// below throws on zero.
        /// </summary>
        public static PagedData Paginate(IEnumerable<ItemInspectionDataModel> sortedList, int pageSize, int pageIndex = 1)
        {
            // Unless the source is a collection, Count() walks the whole sequence here, and
            // Skip/Take walk it again when Data is enumerated, so a lazily built sortedList is
            // evaluated more than once.
            var totalCount = sortedList.Count();

            // An empty list returns before the division, so pageSize is never divided by. Index is
            // 0 rather than 1, FirstIndex and LastIndex stay 0, and Data is the empty input
            // itself.
            if (totalCount == 0)
            {
                return new PagedData
                {
                    Index = 0,
                    PageSize = pageSize,
                    TotalPages = 0,
                    HasMore = false,
                    Data = sortedList,
                };
            }

            // Decimal division keeps the fraction so Ceiling rounds a partial page up: 25 items at
            // size 10 give 2.5, so 3 pages.
            var totalPageCount = (int)Math.Ceiling((decimal)totalCount / pageSize);

            // With clamping, a request for page 0 or page 7 of 3 yields page 1 or page 3 rather
            // than an empty slice.
            if (pageIndex < 1)
                pageIndex = 1;

            if (pageIndex > totalPageCount)
                pageIndex = totalPageCount;

            // skipCount is the zero-based offset of the page. takeCount is the offset just past it
            // and serves as the 1-based LastIndex of any page but the last: page 2 at size 10
            // gives skip 10 and takeCount 20.
            var skipCount = (pageIndex - 1) * pageSize;
            var takeCount = skipCount + pageSize;

            // Skip/Take are deferred, so Data is a query over sortedList that runs when it is
            // enumerated, not a snapshot taken now.
            var filteredResults = sortedList.Skip(skipCount).Take(pageSize);

            // Page 3 of 25 items at size 10 gives FirstIndex 21, LastIndex 25 (totalCount, since
            // it is the last page) and HasMore false. Page 2 gives 11, 20 and true.
            var paginatedList = new PagedData
                                    {
                                        Index = pageIndex, PageSize = pageSize, TotalPages = totalPageCount,
                                        FirstIndex = skipCount + 1, //SqlServer pagination starts from id=1
                                        LastIndex = pageIndex == totalPageCount ? totalCount : takeCount,
                                        Data = filteredResults, HasMore = pageIndex < totalPageCount,
                                    };

            return paginatedList;
        }

        /// <summary>
        /// Builds page 1 from the list using data.PageSize; the Index already in data is not read.
        /// </summary>
        public static PagedData GetFirstPage(this     PagedData                             data, IEnumerable<ItemInspectionDataModel> sortedList)
        {
            var totalCount = sortedList.Count();
           
            // The quotient is rounded to two decimals before Ceiling, so 25 items at size 10 give
            // 2.50 and then 3 pages.
            var x1 = Math.Round((decimal)totalCount / data.PageSize, 2);
            var totalPageCount = (int)Math.Ceiling(x1);

            // index is zero-based here and stored as index + 1, so skipCount is 0 and FirstIndex
            // is 1.
            var index          = 0;
            var skipCount      = index * data.PageSize;
            var takeCount      = skipCount + data.PageSize;
            var filteredResult = sortedList.Skip(skipCount).Take(data.PageSize);

            var newPagedData = new PagedData
                                   {
                                       Index = index + 1,
                                       PageSize = data.PageSize,
                                       Data = filteredResult,
                                       HasMore = totalCount > (index * data.PageSize),
                                       TotalPages = totalPageCount,
                                       FirstIndex = skipCount + 1, //SqlServer pagination starts from id=1
                                       LastIndex = takeCount,
                                   };
            return newPagedData;
        }

        /// <summary>
        /// Builds the final page, whose number is the recomputed page count: 25 items at size 10
        /// give page 3 with skip 20 and FirstIndex 21.
        /// </summary>
        public static PagedData GetLastPage(this PagedData data, IEnumerable<ItemInspectionDataModel> sortedList)
        {
            var totalCount = sortedList.Count();

            var x1 = Math.Round((decimal)totalCount / data.PageSize,2);
            var totalPageCount = (int)Math.Ceiling(x1);

            var index = totalPageCount;
            var skipCount = (index - 1) * data.PageSize;
            var takeCount = skipCount + data.PageSize;
            var filteredResult = sortedList.Skip(skipCount).Take(data.PageSize);

            // index equals totalPageCount, so the LastIndex test holds and LastIndex is totalCount
            // (25 in the example). HasMore is false because no page follows.
            var newPagedData = new PagedData
            {
                Index = index,
                PageSize = data.PageSize,
                Data = filteredResult,
                HasMore = false,
                TotalPages = totalPageCount,
                FirstIndex = skipCount + 1, //SqlServer pagination starts from id=1
                LastIndex = (index + 1) >= totalPageCount ? totalCount : takeCount,
            };

            return newPagedData;
        }

        /// <summary>
        /// Moves one page forward from data.Index and returns null when data is already on the last
        /// page, so callers must check for null. The Index 0 result that Paginate gives for an
        /// empty list also returns null, because its recomputed page count is 0.
        /// </summary>
        public static PagedData GetNextPage(this PagedData data, IEnumerable<ItemInspectionDataModel> sortedList)
        {
            var totalCount = sortedList.Count();
            var x1 = Math.Round(((decimal)totalCount / data.PageSize), 2);
            int totalPageCount = (int)Math.Ceiling(x1);

            var index = data.Index;
            if (index == totalPageCount) //its the last page
                return null;

            // data.Index is 1-based, so the current page number times PageSize is already the
            // offset of the next page: from page 2 at size 10, skip 20 and the new Index is 3.
            var skipCount      = index * data.PageSize;
            var takeCount      = skipCount + data.PageSize;
            var filteredResult = sortedList.Skip(skipCount).Take(data.PageSize);

            // LastIndex is totalCount when the new page is the last and takeCount otherwise:
            // stepping to page 3 of 25 items at size 10 gives 25 rather than 30.
            var newPagedData = new PagedData
                                   {
                                       Index = index + 1,
                                       PageSize = data.PageSize,
                                       Data = filteredResult,
                                       HasMore = totalCount > (index * data.PageSize),
                                       TotalPages = totalPageCount,
                                       FirstIndex = skipCount + 1, //SqlServer pagination starts from id=1
                                       LastIndex = (index + 1) == totalPageCount ? totalCount : takeCount,
                                   };

            return newPagedData;
        }
        /// <summary>
        /// Moves one page back from data.Index and returns null when already on page 1, so callers
        /// must check for null.
        /// </summary>
        public static PagedData GetPreviousPage(this PagedData data, IEnumerable<ItemInspectionDataModel> sortedList)
        {
            var totalCount     = sortedList.Count();
            var x1             = Math.Round((decimal)totalCount / data.PageSize, 2);
            var totalPageCount = (int)Math.Ceiling(x1);

            var index = data.Index;
            if (index == 1) //its the first page
                return null;

            // After the decrement, index is the target page number and (index - 1) * PageSize is
            // its offset: from page 3 at size 10 this gives index 2, skip 10, FirstIndex 11 and
            // LastIndex 20.
            index--;
            var skipCount      = (index - 1) * data.PageSize;
            var takeCount      = skipCount + data.PageSize;
            var filteredResult = sortedList.Skip(skipCount).Take(data.PageSize);

            var newPagedData = new PagedData
                                   {
                                       Index = index,
                                       PageSize = data.PageSize,
                                       Data = filteredResult, 
                                       TotalPages = totalPageCount,
                                       FirstIndex = skipCount + 1, //SqlServer pagination starts from id=1
                                       LastIndex = takeCount,
                                   };
            return newPagedData;
        }

        /// <summary>
        /// UTM counterpart of Paginate that always returns page 1 and takes no page parameter; the
        /// slice goes in UTMData.
        /// </summary>
        public static PagedData UTMPaginate(IEnumerable<UTMInspDataModel> sortedList, int pageSize)
        {
            var totalCount = sortedList.Count();

            // Empty input is handled as in Paginate: Index 0 and no division, so pageSize is only
            // stored.
            if (totalCount == 0)
            {
                return new PagedData
                {
                    Index = 0,
                    PageSize = pageSize,
                    TotalPages = 0,
                    HasMore = false,
                    UTMData = sortedList,
                };
            }

            var x1 = Math.Round((decimal)totalCount / pageSize, 2);
            var totalPageCount = (int)Math.Ceiling(x1);


            var index = 0;
            var skipCount = index * pageSize;
            // skipCount is 0, so the product passed to Skip is also 0 and the slice starts at the
            // first record.
            var filteredResult = sortedList.Skip(skipCount * pageSize).Take(pageSize);

            // LastIndex is totalCount when everything fits on one page and pageSize otherwise: 7
            // records at size 10 give 7, and 25 records give 10.
            PagedData model = new PagedData
            {
                Index = index + 1,
                PageSize = pageSize,
                TotalPages = totalPageCount,
                FirstIndex = skipCount + 1, //SqlServer pagination starts from id=1
                LastIndex = totalPageCount ==1 ? totalCount : pageSize,
                UTMData = filteredResult
            };
            return model;
        }
        /// <summary>
        /// Follows the same steps as GetFirstPage, applied to UTM records and filling UTMData.
        /// </summary>
        public static PagedData GetUTMFirstPage(this PagedData data, IEnumerable<UTMInspDataModel> sortedList)
        {
            var totalCount = sortedList.Count();

            var x1 = Math.Round((decimal)totalCount / data.PageSize, 2);
            var totalPageCount = (int)Math.Ceiling(x1);

            var index = 0;
            var skipCount = index * data.PageSize;
            var takeCount = skipCount + data.PageSize;
            var filteredResult = sortedList.Skip(skipCount).Take(data.PageSize);

            var newPagedData = new PagedData
            {
                Index = index + 1,
                PageSize = data.PageSize,
                UTMData = filteredResult,
                HasMore = totalCount > (index * data.PageSize),
                TotalPages = totalPageCount,
                FirstIndex = skipCount + 1, //SqlServer pagination starts from id=1
                LastIndex = takeCount,
            };
            return newPagedData;
        }
        /// <summary>
        /// Follows the same steps as GetLastPage for UTM records: 25 records at size 10 give page
        /// 3, FirstIndex 21 and LastIndex 25.
        /// </summary>
        public static PagedData GetUTMLastPage(this PagedData data, IEnumerable<UTMInspDataModel> sortedList)
        {
            var totalCount = sortedList.Count();

            var x1 = Math.Round((decimal)totalCount / data.PageSize, 2);
            var totalPageCount = (int)Math.Ceiling(x1);

            var index = totalPageCount;
            var skipCount = (index - 1) * data.PageSize;
            var takeCount = skipCount + data.PageSize;
            var filteredResult = sortedList.Skip(skipCount).Take(data.PageSize);

            var newPagedData = new PagedData
            {
                Index = index,
                PageSize = data.PageSize,
                UTMData = filteredResult,
                HasMore = false,
                TotalPages = totalPageCount,
                FirstIndex = skipCount + 1, //SqlServer pagination starts from id=1
                LastIndex = (index + 1) >= totalPageCount ? totalCount : takeCount,
            };

            return newPagedData;
        }

        /// <summary>
        /// Follows the same steps as GetNextPage for UTM records, including the null result when
        /// data.Index already equals the page count.
        /// </summary>
        public static PagedData GetUTMNextPage(this PagedData data, IEnumerable<UTMInspDataModel> sortedList)
        {
            var totalCount = sortedList.Count();
            var x1 = Math.Round(((decimal)totalCount / data.PageSize), 2);
            int totalPageCount = (int)Math.Ceiling(x1);

            var index = data.Index;
            if (index == totalPageCount) //its the last page
                return null;

            var skipCount = index * data.PageSize;
            var takeCount = skipCount + data.PageSize;
            var filteredResult = sortedList.Skip(skipCount).Take(data.PageSize);

            var newPagedData = new PagedData
            {
                Index = index + 1,
                PageSize = data.PageSize,
                UTMData = filteredResult,
                HasMore = totalCount > (index * data.PageSize),
                TotalPages = totalPageCount,
                FirstIndex = skipCount + 1, //SqlServer pagination starts from id=1
                LastIndex = (index + 1) == totalPageCount ? totalCount : takeCount,
            };

            return newPagedData;
        }
        /// <summary>
        /// Follows the same steps as GetPreviousPage for UTM records and returns null on page 1.
        /// </summary>
        public static PagedData GetUTMPreviousPage(this PagedData data, IEnumerable<UTMInspDataModel> sortedList)
        {
            var totalCount = sortedList.Count();
            var x1 = Math.Round((decimal)totalCount / data.PageSize, 2);
            var totalPageCount = (int)Math.Ceiling(x1);

            var index = data.Index;
            if (index == 1) //its the first page
                return null;

            index--;
            var skipCount = (index - 1) * data.PageSize;
            var takeCount = skipCount + data.PageSize;
            var filteredResult = sortedList.Skip(skipCount).Take(data.PageSize);

            var newPagedData = new PagedData
            {
                Index = index,
                PageSize = data.PageSize,
                UTMData = filteredResult,
                TotalPages = totalPageCount,
                FirstIndex = skipCount + 1, //SqlServer pagination starts from id=1
                LastIndex = takeCount,
            };
            return newPagedData;
        }
    }
}
