namespace DORVERIX.Entities
{
    /// <summary>
    /// Counts of local records and of those already synced, shown on the sync status panel.
    /// </summary>
    public class SyncDetail
    {
        public int TotalItems { get; set; }
        public int SyncedItems { get; set; }
        public int TotalItemPictures { get; set; }
        public int SyncedItemPictures { get; set; }
        public int TotalCorrectiveActions { get; set; }
        public int SyncedCorrectiveActions { get; set; }
        public int TotalCorrectiveActionPictures { get; set; }
        public int SyncedCorrectiveActionPictures { get; set; }
        public int TotalContainerEquip { get; set; }
        public int SyncedContainerEquip { get; set; }
    }
}
