/*
 * Tests the local data layer through the Well DAL and a schema check. Every test first connects,
 * which provides the database file, and empties the Well table so rows from an earlier test cannot
 * match. The schema test reads the schema.sql resource embedded in the SQLiteHelper assembly,
 * collects each table and view name it creates, and requires every one of them in sqlite_master.
 * The Well tests trace an insert, a filtered Get, an update, a delete, a bulk insert by key and
 * Clear.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DORVERIX.Entities;
using LiftingGear_Windows;
using LiftingGear_Windows.DAL;
using Xunit;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// The ORM rules, each through a DAL class as the program calls it, on the real schema in a
    /// temporary Documents folder.
    /// </summary>
    public class DataLayerTests
    {
        public DataLayerTests()
        {
            SQLiteHelper.Connect();
            new Well().Clear();
        }

        [Fact]
        public void ConnectCreatesTheDatabaseFileWithEveryTableOfTheSchema()
        {
            Assert.True(File.Exists(Globals.BASE_DIR + "LGIdb.db"));

            var assembly = typeof(SQLiteHelper).Assembly;
            string resource = assembly.GetManifestResourceNames().Single(n => n.EndsWith("schema.sql"));
            string schema = new StreamReader(assembly.GetManifestResourceStream(resource)).ReadToEnd();
            // The pattern takes the word after an optional "[", so "CREATE TABLE IF NOT EXISTS
            // [Jobs] (" yields "jobs" once lowercased. Names are compared in lower case on both
            // sides.
            var expected = Regex.Matches(schema, @"CREATE (?:TABLE|VIEW) IF NOT EXISTS \[?(\w+)")
                .Select(m => m.Groups[1].Value.ToLowerInvariant()).ToList();
            var present = SQLiteHelper.ExecuteTable("SELECT name FROM sqlite_master WHERE type IN ('table','view')")
                .Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString().ToLowerInvariant()).ToList();

            // Guards against a pattern that matches nothing, which would let the Except check pass
            // with no tables at all.
            Assert.NotEmpty(expected);
            Assert.Empty(expected.Except(present));
        }

        [Fact]
        public void InsertedRowsAreFoundByTheirFilterModel()
        {
            var wells = new Well();
            wells.InsertUpdate(new WellModel { WellNUmber = "W-1", RigId = 5 });
            wells.InsertUpdate(new WellModel { WellNUmber = "W-2", RigId = 6 });

            // Only the properties set on the filter model narrow the result, here RigId 5.
            var found = wells.Get(new WellModel { RigId = 5 });

            var well = Assert.Single(found);
            Assert.Equal("W-1", well.WellNUmber);
            Assert.True(well.Id > 0);
            // InsertUpdate marks a locally written row with IsUpdated 1.
            Assert.Equal(1, well.IsUpdated);
        }

        [Fact]
        public void UpdateRewritesTheStoredRowAndDeleteRemovesIt()
        {
            var wells = new Well();
            var model = new WellModel { WellNUmber = "W-1", RigId = 5 };
            wells.InsertUpdate(model);

            model.WellNUmber = "W-1b";
            // The model now has an Id, so a second InsertUpdate rewrites the row instead of adding
            // one, and returns 1.
            Assert.Equal(1, wells.InsertUpdate(model));
            Assert.Equal("W-1b", Assert.Single(wells.Get(new WellModel { Id = model.Id })).WellNUmber);

            wells.Delete(model.Id);
            Assert.Empty(wells.Get(new WellModel { Id = model.Id }));
        }

        [Fact]
        public void BulkInsertReplacesRowsByKeyAndClearEmptiesTheTable()
        {
            var wells = new Well();
            var fetched = new List<WellModel>
            {
                new WellModel { Id = 101, WellNUmber = "A", RigId = 1 },
                new WellModel { Id = 102, WellNUmber = "B", RigId = 1 }
            };

            // Returns the number of rows written, here 2.
            Assert.Equal(2, wells.BulkInsertUpdate(fetched));
            fetched[0].WellNUmber = "A2";
            // Rows with an Id already stored replace the old row rather than adding a second one.
            wells.BulkInsertUpdate(fetched);

            var stored = wells.Get(new WellModel { RigId = 1 });
            Assert.Equal(2, stored.Count);
            // SyncId is taken from the Id on a bulk insert, so Id 101 gives "101".
            Assert.Contains(stored, w => w.Id == 101 && w.WellNUmber == "A2" && w.SyncId == "101");

            wells.Clear();
            Assert.Empty(wells.Get(new WellModel { RigId = 1 }));
        }
    }
}
