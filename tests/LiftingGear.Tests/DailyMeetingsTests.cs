/*
 * Tests the daily-meeting data paths on a cleared local database and the shared server fixture. It
 * covers listing with a date filter, uploading a meeting so that its pictures point at the server
 * id, syncing and deleting IRATA hours and work-scope rows, and form validation. The constructor
 * points the saved settings at the fixture and empties the meeting, picture, IRATA-hours,
 * work-scope and sync-result tables, so each test sees only its own rows. SaveMeeting performs the
 * two-write save that the other tests build on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DORVERIX.Entities;
using LiftingGear_Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using Xunit;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// Daily meetings, their pictures, IRATA hours and work scope through the DAL paths that
    /// DailyMeetingsViewModel and SyncData use (the view model itself makes a window when it is
    /// created), against the server stand-in.
    /// </summary>
    [Collection("server")]
    public class DailyMeetingsTests
    {
        public DailyMeetingsTests(ServerStandIn server)
        {
            SQLiteHelper.Connect();
            CommonMethods.SaveAppSettings("", "", server.Url);
            Globals.BASE_URL = CommonMethods.GetAppSettings().ServerUrl;
            new DailyMeetingDAL().Clear();
            new DailyMeetingPictures().Clear();
            new IRATAHoursDAL().Clear();
            new WorkScopeDAL().Clear();
            new SyncResult().SaveAll(new List<SyncResult>());
        }

        /// <summary>
        /// As DailyMeetingsViewModel.ExecuteSaveCommand: a new meeting is written, then written
        /// again with its local id as SyncId.
        /// </summary>
        private static DailyMeetingModel SaveMeeting(string project, DateTime date)
        {
            var meeting = new DailyMeetingModel { ProjectName = project, MeetingDate = date, JobId = 1, SyncId = "0" };
            // The first write returns 1 and fills LocalDailyMeetingId. The second write stores
            // that id as SyncId, so a local id of 4 gives SyncId "4".
            Assert.Equal(1, new DailyMeetingDAL().InsertUpdate(meeting));
            meeting.SyncId = meeting.LocalDailyMeetingId.ToString();
            new DailyMeetingDAL().InsertUpdate(meeting);
            return meeting;
        }

        [Fact]
        public void DateFilterNarrowsTheMeetingListAndClearingRestoresIt()
        {
            SaveMeeting("JOB-0001", new DateTime(2026, 3, 2));
            SaveMeeting("JOB-0001", new DateTime(2026, 3, 20));
            // Only DateFrom is set, which makes the filter active. It keeps the later meeting and
            // drops the earlier one.
            var filter = new DateFilterModel { DateFrom = new DateTime(2026, 3, 10) };

            // The list's query and filter (DailyMeetingsViewModel.LoadData).
            Func<List<DailyMeetingModel>> list = () => SQLite.GetAll<DailyMeetingModel>("", "SELECT * FROM DailyMeeting WHERE ISDELETED = 0 ORDER BY CreatedOn DESC")
                .Where(x => !filter.IsFilterActive || filter.Matches(x.MeetingDate?.ToString())).ToList();

            // The list is queried again on each call, so clearing the filter changes the next
            // result.
            Assert.Equal(new DateTime(2026, 3, 20), list().Single().MeetingDate);
            // After Clear, IsFilterActive is false, so the Where keeps every row.
            filter.Clear();
            Assert.Equal(2, list().Count);
        }

        [Fact]
        public void SavedMeetingWithTwoPhotosIsUploadedAndItsPhotosPointAtIt()
        {
            var meeting = SaveMeeting("JOB-0001", new DateTime(2026, 3, 2));
            // The pictures are linked only by the meeting's local id. Their DailyMeetingId is
            // filled in by the meeting's sync.
            foreach (var name in new[] { "deck", "crane" })
                new DailyMeetingPictures().InsertUpdate(new DailyMeetingPicturesModel { LocalDailyMeetingId = meeting.LocalDailyMeetingId, PicturePath = "/photos/" + name + ".jpg", Comments = name, IsUpdated = 1 });
            // Fills the meeting's DailyMeetingPictures list from the stored pictures.
            meeting.GetPictures(meeting);
            Assert.Equal(2, meeting.DailyMeetingPictures.Count);

            // As SyncData sends the meeting; its pictures, which then go in their own step
            // (DailyMeetingPictures.Sync, which resizes with a WPF type), now carry its server id.
            Assert.Equal(1, new DailyMeetingDAL().Sync(SQLite.GetUnsync<DailyMeetingModel>("DailyMeeting")));

            // The stored row now holds the DailyMeetingId returned by the server.
            int serverId = new DailyMeetingDAL().Get(new DailyMeetingModel { LocalDailyMeetingId = meeting.LocalDailyMeetingId }).Single().DailyMeetingId;
            Assert.True(serverId > 0);
            // A synced meeting no longer counts as unsynced.
            Assert.Empty(SQLite.GetUnsync<DailyMeetingModel>("DailyMeeting"));
            var pending = SQLite.GetUnsync<DailyMeetingPicturesModel>("Daily_Meeting_Pictures");
            Assert.Equal(2, pending.Count);
            // The pictures stay unsynced, but each carries the meeting's server id.
            Assert.All(pending, p => Assert.Equal(serverId, p.DailyMeetingId));
        }

        [Fact]
        public void IrataHoursAreSavedSyncedAndDeletedOnTheServer()
        {
            var dal = new IRATAHoursDAL();
            var row = new IRATAHoursModel { InspectorId = 1, Details = "Mast inspection", OS_RopeHrs = 3 };
            // InsertUpdate returns 1 and fills LocalIRATAExpId, which the later Get and Delete
            // use.
            Assert.Equal(1, dal.InsertUpdate(row));
            Assert.Equal(1, dal.Sync(SQLite.GetUnsync<IRATAHoursModel>("IRATAHours")));
            // Sync wrote the server's IRATAExpId back into the local row.
            int serverId = dal.Get(new IRATAHoursModel { LocalIRATAExpId = row.LocalIRATAExpId }).Single().IRATAExpId;
            Assert.True(serverId > 0);

            // Delete works on the local id, while the server copy is removed only by SyncDelete
            // with the server id.
            Assert.Equal(1, dal.Delete(row.LocalIRATAExpId));
            Assert.Equal(1, dal.SyncDelete(new List<DeletedItem> { new DeletedItem { Id = serverId } }));
            Assert.Empty(dal.Get());
            // Reads the rows back from the server, where the deleted id must be gone.
            Assert.DoesNotContain(dal.Fetch(1).InspIRATAExpList, x => x.IRATAExpId == serverId);
        }

        [Fact]
        public void WorkScopeEditsAreSavedSyncedAndADeletedRowIsDeletedOnTheServer()
        {
            var dal = new WorkScopeDAL();
            var rigging = new WorkScopeModel { JobNo = 1, WorkScope = "Rigging", EstDaysOnTask = 5 };
            var survey = new WorkScopeModel { JobNo = 1, WorkScope = "Survey", EstDaysOnTask = 2 };
            dal.InsertUpdate(rigging);
            dal.InsertUpdate(survey);

            // Rows are loaded unmodified (LoadJobWorkScope); an edit in the grid marks the row.
            var loaded = dal.Get(new WorkScopeModel { JobNo = 1 }).Single(x => x.WorkScope == "Rigging");
            // IsModified is reset first, so the check below proves that setting DaysOnTask flips
            // it to true.
            loaded.IsModified = false;
            loaded.DaysOnTask = 3;
            Assert.True(loaded.IsModified);
            // Writing the edited row returns 1 and leaves it unsynced for the next Sync.
            Assert.Equal(1, dal.InsertUpdate(loaded));

            // As SyncData sends them.
            Assert.Equal(2, dal.Sync(SQLite.GetUnsync<WorkScopeModel>("WorkScope")));
            // Both rows were sent, so none are left unsynced.
            Assert.Empty(SQLite.GetUnsync<WorkScopeModel>("WorkScope"));
            var onServer = dal.Fetch(1).DailyWorkScopeList;
            // The server holds the edited value of 3 for Rigging.
            Assert.Equal(3, onServer.Single(x => x.WorkScope == "Rigging").DaysOnTask);

            // The server id is read before deleting, because afterwards Get by job no longer
            // returns the row.
            int surveyId = dal.Get(new WorkScopeModel { LocalWorkScopeId = survey.LocalWorkScopeId }).Single().WorkScopeId;
            Assert.Equal(1, dal.Delete(survey.LocalWorkScopeId));
            // Delete hides the row from Get but keeps it as an unsynced row with IsDeleted 1,
            // which the next line finds.
            Assert.Single(dal.Get(new WorkScopeModel { JobNo = 1 }));
            var deleted = SQLite.GetUnsync<WorkScopeModel>("WorkScope").Where(x => x.IsDeleted == 1);
            // SyncDelete sends the server ids of the marked rows and returns how many the server
            // deleted.
            Assert.Equal(1, dal.SyncDelete(deleted.Select(x => new DeletedItem { Id = x.WorkScopeId }).ToList()));
            Assert.DoesNotContain(dal.Fetch(1).DailyWorkScopeList, x => x.WorkScopeId == surveyId);
        }

        [Fact]
        public void DeletingAWorkScopeRowNotYetOnTheServerKeepsTheOtherNewRows()
        {
            var dal = new WorkScopeDAL();
            var kept = new WorkScopeModel { JobNo = 1, WorkScope = "Rigging" };
            var dropped = new WorkScopeModel { JobNo = 1, WorkScope = "Survey" };
            dal.InsertUpdate(kept);
            dal.InsertUpdate(dropped);

            // As DailyMeetingsViewModel.ExecuteDeleteWSRowCommand: the row has no server id yet.
            dal.Delete(dropped.LocalWorkScopeId);
            // Neither row has reached the server, so both carry the same WorkScopeId, and the
            // delete must still leave Rigging alone.
            dal.SyncDelete(new List<DeletedItem> { new DeletedItem { Id = dropped.WorkScopeId } });

            // GetAll with only a table name reads the whole table, so Rigging must be the only row
            // left and must still be there.
            Assert.Equal("Rigging", SQLite.GetAll<WorkScopeModel>("WorkScope").Single().WorkScope);
        }

        [Fact]
        public void MeetingWithoutProjectOrDateIsRefused()
        {
            // DailyMeetingsViewModel.ExecuteSaveCommand saves only when Validate(true) leaves
            // IsValidForm set.
            var meeting = new DailyMeetingModel { MeetingDate = new DateTime(2026, 3, 2) };
            // Validate(true) sets IsValidForm and the per-field messages that the indexer returns.
            meeting.Validate(true);
            Assert.False(meeting.IsValidForm);
            Assert.Equal("This field is required.", meeting["ProjectName"]);
            // A set date gives no message.
            Assert.Null(meeting["MeetingDate"]);

            meeting.ProjectName = "JOB-0001";
            // Validate also returns the overall result.
            Assert.True(meeting.Validate(true));
        }
    }
}
