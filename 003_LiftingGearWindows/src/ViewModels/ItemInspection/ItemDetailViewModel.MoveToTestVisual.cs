/*
 * Moves the current quarantine item into either the test register or the visual register,
 * depending on which command runs. Each command checks the serial number first on the UI thread.
 * It then shows an indeterminate progress window and does the rest on a background task: it looks
 * up the target subcategory by name, saves a copy of the item, writes its new or changed pictures,
 * syncs the item and then its pictures, and raises OnItemSaved, OnItemSynced and OnCompleted along
 * the way. Both commands share CurrentItem with the rest of the class and send every dialog back
 * through the UI dispatcher.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ookii.Dialogs.Wpf;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Zentanor.RennoVo.SQLiteManager;
using System.IO.Ports;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {        
        /// <summary>
        /// Handles the move-to-test command; the command parameter is not read. Nothing is saved
        /// unless a quarantine item is selected and its serial number passes the duplicate check.
        /// </summary>
        private void ExecuteMoveToTestCommand(object obj)
        {
            // CurrentItem is overwritten before the null check, so with no quarantine item
            // selected it becomes null and the method returns without showing any dialog.
            CurrentItem = CurrentQuarantineItem;
            if (CurrentItem == null) { return; }
            InspectionItem db = new InspectionItem();
            // The job number comes from FetchDataParam and is stored as text on the item before it
            // is copied, so the saved record carries it.
            CurrentItem.JobNo = FetchDataParam.jobNo.ToString();
            // Runs synchronously on the UI thread before any progress window appears; when it
            // reports true, a modal message is shown and the method stops before touching the
            // database.
            if (SerialExistsInTestOrVisual(db, CurrentItem.SerialNo))
            {
                new Views.frmMessageBox()
                {
                    Message = "This serial number already exists in Test Items. Item cannot be moved.",                  
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = "Cancel"
                }.ShowDialog();
                return;
            }
            // The progress window is created here on the UI thread, which is why every later Close
            // call goes through the dispatcher.
            var progressBar = new frmProgressBar();
            progressBar.IsIndeterminate = true;
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();
            // The background task reads CurrentItem directly rather than a local copy, so
            // CurrentItem must stay unchanged until the task has finished.
            Task.Factory.StartNew(() =>
            {
                try
                {                
                    // The target register is chosen by subcategory name. If no subcategory has
                    // this name, FirstOrDefault yields null, reading Id throws, and the catch
                    // block shows that exception's message.
                    CurrentItem.SubCategoryId = new SubCategory().Get(new SubCategoryModel() { Name = "Test Item Register" }).FirstOrDefault().Id;
                    // The record that gets saved is this InspectionItemModel copy; the later
                    // picture, sync and event steps all use item rather than CurrentItem.
                    var item = CurrentItem.CopyTo<InspectionItemModel>();
                    
                        // A result above zero is taken as a successful save; zero or less shows
                        // the generic failure message and skips the pictures, the sync and all
                        // three events.
                        if (db.InsertUpdate(item) > 0)
                        {
                        #region [ ******************* Preparing [Pictures] ******************* ]
                        if (CurrentItem.InspectionItemPictures != null)
                        {
                            foreach (var pic in CurrentItem.InspectionItemPictures)
                            {
                                // Only pictures that are new (Id 0) or flagged as updated are
                                // written, and untouched ones are skipped. For example, with
                                // pictures of Id 0, Id 5 with IsUpdated 0, and Id 7 with IsUpdated
                                // 1, the first and third are written.
                                if (pic.Id == 0 || pic.IsUpdated > 0)
                                {
                                    // Links each written picture to the saved item through item.Id
                                    // as it stands after InsertUpdate.
                                    pic.ItemMasterId = item.Id;
                                    new InspectionItemPictures().InsertUpdate(pic);
                                }
                            }
                        }
                        #endregion


                        // Raised on the background thread, so handlers that touch UI elements must
                        // dispatch to the UI thread themselves.
                        OnItemSaved?.Invoke(item, null);
                            // Syncs only this one item; a result of one or more counts as synced,
                            // while anything lower leaves the item saved locally and shows the
                            // sync-later message.
                            var synresult = db.Sync(new List<InspectionItemModel>() { item }, false);
                            if (synresult >= 1)
                            {
                            #region [ ******************* Sync [Pictures] ******************* ]
                            // Fetches every unsynced row of the pictures table, not just this
                            // item's rows, and narrows the list below.
                            var unSyncpics = SQLite.GetUnsync<InspectionItemPicturesModel>("Inspection_Item_Pictures");
                            int syncPictureresult = 0;
                            if (unSyncpics.Count > 0)
                            {
                                // Keeps only pictures whose ItemMasterId matches the saved item;
                                // this list may end up empty and is still passed to Sync.
                                unSyncpics = unSyncpics.Where(x => x.ItemMasterId == item.Id).ToList();
                                foreach (var pic in unSyncpics)
                                {
                                    // Each picture's SyncId is set to its local Id as text before
                                    // syncing, so Id 42 gives SyncId "42".
                                    pic.SyncId = pic.Id.ToString();
                                }
                                syncPictureresult = new InspectionItemPictures().Sync(unSyncpics);
                            }
                            #endregion
                            // Raised once the item sync succeeded, whatever the picture sync
                            // returned.
                            OnItemSynced?.Invoke(item, null);

                                // Dispatcher.Invoke is synchronous, so the background task waits
                                // here until the user closes the success dialog.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();
                                    new Views.frmMessageBox()
                                    {
                                        Message = "Item Moved to Test Register and Synced Successfully.",                                        
                                        BoxTitle = "Inspection Management System",
                                        SubmitText = "Ok",
                                        CancelText = "Cancel"
                                    }.ShowDialog();
                                // Runs only after the modal dialog closes, and only on the fully
                                // synced path; the failure and sync-later paths never raise
                                // OnCompleted.
                                OnCompleted?.Invoke(item, null);
                                });
                            }
                            else
                            {
                                // On this path the item and its pictures were already written
                                // locally and OnItemSaved was already raised; only the remote sync
                                // is left undone.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();
                                    new Views.frmMessageBox()
                                    {
                                        Message = "Item not Synced. Please Sync Later",                                        
                                        BoxTitle = "Inspection Management System",
                                        SubmitText = "Ok, Got It",
                                        CancelText = "Cancel"
                                    }.ShowDialog();
                            });
                            }
                        }
                        else
                        {
                            // Reached when InsertUpdate returned zero or less; nothing was saved,
                            // so no event is raised.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();
                                new Views.frmMessageBox()
                                {
                                    Message = "Process Failed. Try Again Later",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok, Got It",
                                    CancelText = "Cancel"
                                }.ShowDialog();
                            });
                        }                        
                    
                }
                catch (Exception ex)
                {
                    // Any exception from the lookup, save or sync lands here and is shown by its
                    // message alone, on the UI thread; this block does not undo steps that had
                    // already completed, such as a local save.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        new Views.frmMessageBox()
                        {
                            Message = ex.Message,                        
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok, Got It",
                            CancelText = "Cancel"
                        }.ShowDialog();
                    });
                }                
                finally
                {                    
                }
            });
        }

        /// <summary>
        /// Handles the move-to-visual command with the same steps, checks and event order as the
        /// move-to-test command. Only the subcategory name and the message texts differ, so a
        /// change to one method usually needs the same change in the other.
        /// </summary>
        private void ExecuteMoveToVisualCommand(object obj)
        {
            CurrentItem = CurrentQuarantineItem;
            if (CurrentItem == null) { return; }
            InspectionItem db = new InspectionItem();
            CurrentItem.JobNo = FetchDataParam.jobNo.ToString();
            if (SerialExistsInTestOrVisual(db, CurrentItem.SerialNo))
            {
                new Views.frmMessageBox()
                {
                    Message = "This serial number already exists in Visual Items. Item cannot be moved.",    
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = "Cancel"
                }.ShowDialog();
                return;
            }
            var progressBar = new frmProgressBar();
            progressBar.IsIndeterminate = true;
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();
            Task.Factory.StartNew(() =>
            {
                try
                {                    
                    // Selects the visual register by name; a missing subcategory of this name
                    // throws here and is reported by the catch block.
                    CurrentItem.SubCategoryId = new SubCategory().Get(new SubCategoryModel() { Name = "Visual Items Register" }).FirstOrDefault().Id;
                    var item = CurrentItem.CopyTo<InspectionItemModel>();                    
                        if (db.InsertUpdate(item) > 0)
                        {
                        #region [ ******************* Preparing [Pictures] ******************* ]
                        if (CurrentItem.InspectionItemPictures != null)
                        {
                            foreach (var pic in CurrentItem.InspectionItemPictures)
                            {
                                if (pic.Id == 0 || pic.IsUpdated > 0)
                                {
                                    pic.ItemMasterId = item.Id;
                                    new InspectionItemPictures().InsertUpdate(pic);
                                }
                            }
                        }
                        #endregion
                        // As in the test path, raised on the background thread after the item and
                        // its pictures are written locally.
                        OnItemSaved?.Invoke(item, null);
                            var synresult = db.Sync(new List<InspectionItemModel>() { item }, false);
                            if (synresult >= 1)
                            {
                            #region [ ******************* Sync [Pictures] ******************* ]
                            // Reads all unsynced picture rows and filters them to this item before
                            // syncing, as in the test path.
                            var unSyncpics = SQLite.GetUnsync<InspectionItemPicturesModel>("Inspection_Item_Pictures");
                            int syncPictureresult = 0;
                            if (unSyncpics.Count > 0)
                            {
                                unSyncpics = unSyncpics.Where(x => x.ItemMasterId == item.Id).ToList();
                                foreach (var pic in unSyncpics)
                                {
                                    pic.SyncId = pic.Id.ToString();
                                }
                                syncPictureresult = new InspectionItemPictures().Sync(unSyncpics);
                            }
                            #endregion
                            OnItemSynced?.Invoke(item, null);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();
                                    new Views.frmMessageBox()
                                    {
                                        Message = "Item Moved to Visual Register and Synced Successfully.",                                      
                                        BoxTitle = "Inspection Management System",
                                        SubmitText = "Ok",
                                        CancelText = "Cancel"
                                    }.ShowDialog();
                                // Raised only after the success dialog is closed and only when the
                                // item sync returned one or more.
                                OnCompleted?.Invoke(item, null);
                            });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();
                                    new Views.frmMessageBox()
                                    {
                                        Message = "Item not Synced. Please Sync Later",                                       
                                        BoxTitle = "Inspection Management System",
                                        SubmitText = "Ok, Got It",
                                        CancelText = "Cancel"
                                    }.ShowDialog();
                            });
                            }
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();
                                new Views.frmMessageBox()
                                {
                                    Message = "Process Failed. Try Again Later",                                  
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok, Got It",
                                    CancelText = "Cancel"
                                }.ShowDialog();
                            });
                        }                        
                    
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        new Views.frmMessageBox()
                        {
                            Message = ex.Message,                          
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok, Got It",
                            CancelText = "Cancel"
                        }.ShowDialog();
                    });
                }                
                finally
                {                 
                }
            });
        }        
    }
}
