/*
 * Tests DashboardViewModel.GetInspectionItemsPerCategory, which counts the current job's items
 * under the category of each item's subcategory. It seeds two jobs, two categories, three
 * subcategories and four items. With job 7001 current, C-1 sits under subcategory 10, which is
 * category 1, while S-1 and S-2 sit under subcategories 11 and 12, both category 2. S-3 belongs to
 * job 7002 and is left out, so the counts are 1 and 2 and no other category appears. No server is
 * involved, so the class does not join the "server" collection.
 */
using System.Collections.Generic;
using System.Linq;
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using Zentanor.RennoVo.SQLiteManager;
using Xunit;

namespace LiftingGear.Tests
{
    /// <summary>
    /// The dashboard's items-per-category counts. DashboardViewModel's constructor and RefreshCharts
    /// name WPF types (brushes, the dispatcher), so the test calls the query RefreshCharts fills
    /// Data from.
    /// </summary>
    public class DashboardTests
    {
        [Fact]
        public void ItemsOfTheCurrentJobAreCountedPerCategory()
        {
            SQLiteHelper.Connect();
            new Jobs().Clear();
            new Category().Clear();
            new SubCategory().Clear();
            new InspectionItem().Clear();
            new Jobs().BulkInsertUpdate(new List<JobModel> { new JobModel { JobNo = 7001 }, new JobModel { JobNo = 7002 } });
            new Category().BulkInsertUpdate(new List<CategoryModel>
            {
                new CategoryModel { CategoryId = 1, CategoryName = "Test & Visual Items" },
                new CategoryModel { CategoryId = 2, CategoryName = "MPI Items" }
            });
            new SubCategory().BulkInsertUpdate(new List<SubCategoryModel>
            {
                new SubCategoryModel { Id = 10, CategoryId = 1, Name = "Cranes" },
                new SubCategoryModel { Id = 11, CategoryId = 2, Name = "Slings" },
                new SubCategoryModel { Id = 12, CategoryId = 2, Name = "Shackles" }
            });
            // Each tuple gives serial, job number as text, and subcategory id. The first three are
            // in job 7001.
            foreach (var (serial, job, sub) in new[] { ("C-1", "7001", 10), ("S-1", "7001", 11), ("S-2", "7001", 12), ("S-3", "7002", 11) })
                new InspectionItem().InsertUpdate(new InspectionItemModel { SerialNo = serial, JobNo = job, SubCategoryId = sub });

            // The query reads this static current job, so it must be set before the call.
            FetchDataParam.jobNo = 7001;
            // The method is static, so no view model is created. The dictionary keys each count by
            // category name.
            var counts = DashboardViewModel.GetInspectionItemsPerCategory().ToDictionary(x => x.CategoryName, x => x.TotalItems);

            Assert.Equal(2, counts.Count);
            Assert.Equal(1, counts["Test & Visual Items"]);
            Assert.Equal(2, counts["MPI Items"]);
        }
    }
}
