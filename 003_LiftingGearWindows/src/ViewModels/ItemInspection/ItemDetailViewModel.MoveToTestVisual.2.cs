/*
 * Moves the selected quarantine item into the visual items register, saves it locally, then tries
 * to sync the item and its pictures. The command handler prepares the item and shows an
 * indeterminate progress window on the calling thread, then does all database work in a background
 * task. Each outcome goes back through the WPF dispatcher to close the progress window and show a
 * message box. On full success, OnItemSaved and OnItemSynced are raised from the background
 * thread, and OnCompleted is raised on the UI thread after the user closes the message.
 */
using Ookii.Dialogs.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Data;
using System.Threading.Tasks;
using System.Data.SQLite;
using MaterialDesignThemes.Wpf;
using System.Windows.Interop;
using DORVERIX.Entities;
using Zentanor.RennoVo.SQLiteManager;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Returns at once, before any progress window is shown, when there is no quarantine item;
        /// otherwise it returns as soon as the task is started, before the save finishes.
        /// </summary>
        private void ExecuteMoveToVisualCommand(object obj)
        {
            // CurrentItem is overwritten with the quarantine selection and then read and changed
            // inside the background task, so it is state shared between threads.
            CurrentItem = CurrentQuarantineItem;
            if (CurrentItem == null)
                return;
            
            var db = new InspectionItem();
            // The job number is set before the copy below, so the saved record carries it.
            CurrentItem.JobNo = FetchDataParam.jobNo;
            var progressBar = new frmProgressBar();
            progressBar.IsIndeterminate = true;
            progressBar.Progress = 0;
            progressBar.Show();
            // Every exit path of the task closes this window through the dispatcher.
            progressBar.Start();
            Task.Factory.StartNew(() =>
            {
                var processFail = false;
                try
                {
                    // The item's sub category is replaced by the first one with this name; if none
                    // matches, FirstOrDefault yields null, the Id access throws, and the catch
                    // block shows that exception's message.
                    var cats = new SubCategory().Get(new SubCategoryModel {Name = "Visual Items Register"});
                    CurrentItem.SubCategoryId = cats.FirstOrDefault().Id;

                    // The saved copy, res, is the record whose Id the pictures and the sync calls
                    // use as the item's key.
                    var res = CurrentItem.CopyTo<InspectionItemModel>();
                    // A result of zero or less takes the "Process Failed" branch and no events are
                    // raised.
                    if (db.InsertUpdate(res) > 0)
                    {
                        if (CurrentItem.InspectionItemPictures != null)
                        {
                            foreach (var _x in CurrentItem.InspectionItemPictures)
                            {
                                // Only new pictures (Id 0) or pictures flagged as updated are
                                // written, each re-pointed at res.Id.
                                if (_x.Id == 0 || _x.IsUpdated > 0)
                                {
                                    _x.ItemMasterId = res.Id;
                                    new InspectionItemPictures().InsertUpdate(_x);
                                }
                            }
                        }
                        OnItemSaved?.Invoke(res, null);
                        processFail = true;

                        Int32 rowsUpdated = 0;
                        
                        // Fewer than one synced row means the item stays saved locally only and
                        // the user is told to sync later; OnItemSynced and OnCompleted are not
                        // raised.
                        rowsUpdated = db.Sync(new List<InspectionItemModel> { res }, false);


                        if (!(rowsUpdated < 1))
                        {
                            // All unsynced picture rows are read, then narrowed to this item's;
                            // each SyncId is the local Id as text, so Id 17 gives "17".
                            var pictures = SQLite.GetUnsync<InspectionItemPicturesModel>("Inspection_Item_Pictures");
                            var insUpdatequery = 0;
                            if (pictures.Count > 0)
                            {
                                pictures = pictures.Where(x => x.ItemMasterId == res.Id).ToList();
                                foreach (var c in pictures)
                                {
                                    c.SyncId = c.Id + "";
                                }
                                insUpdatequery = new InspectionItemPictures().Sync(pictures);
                            }

                            OnItemSynced?.Invoke(res, null);

                            // The message box is modal, so OnCompleted runs only after the user
                            // dismisses it.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                progressBar.Close();
                                var messageBox = new frmMessageBox();
                                messageBox.Message = "Item Moved to Visual Register and Synced Successfully.";
                                messageBox.BoxTitle = "Inspection Management System";
                                messageBox.SubmitText = "Ok";
                                messageBox.CancelText = "Cancel";
                                messageBox.ShowDialog();
                                OnCompleted?.Invoke(res, null);
                            }));

                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                progressBar.Close();
                                var messageBox = new frmMessageBox();
                                messageBox.Message = "Item not Synced. Please Sync Later";
                                messageBox.BoxTitle = "Inspection Management System";
                                messageBox.SubmitText = "Ok, Got It";
                                messageBox.CancelText = "Cancel";
                                messageBox.ShowDialog();
                            }));
                        }
                        
                    }
                    else
                    {
                        processFail = false;
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            progressBar.Close();
                            var messageBox = new frmMessageBox();
                            messageBox.Message = "Process Failed. Try Again Later";
                            messageBox.BoxTitle = "Inspection Management System";
                            messageBox.SubmitText = "Ok, Got It";
                            messageBox.CancelText = "Cancel";
                            messageBox.ShowDialog();
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception thrown by the lookup, save or sync lands here, and its message
                    // is shown to the user unchanged.
                    processFail = false;
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        progressBar.Close();
                        var messageBox = new frmMessageBox();
                        messageBox.Message = ex.Message;
                        messageBox.BoxTitle = "Inspection Management System";
                        messageBox.SubmitText = "Ok, Got It";
                        messageBox.CancelText = "Cancel";
                        messageBox.ShowDialog();
                    }));

                }
                finally
                {
                }
            });                   
        }
    }
}
