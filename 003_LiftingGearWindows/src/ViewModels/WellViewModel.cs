/*
 * Lists wells and lets the user add or edit one in a modal frmAddEditPipeDetail window bound to
 * this view model through CurrentModel. The constructor loads the wells with Well.Get(null) and
 * copies them into ItemsCollection. Save runs Well.InsertUpdate on a background task while a
 * progress window is shown, sending UI work back through the dispatcher. Hosts listen to
 * OnCompleted after a successful save and to OnBackPressed for navigation.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using Ookii.Dialogs.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace LiftingGear_Windows.ViewModels
{
    public class WellViewModel
    {
        public List<WellModel> ItemsList { get; set; }
        public ObservableCollection<WellModel> ItemsCollection { get; set; }
        /// <summary>
        /// The record the edit dialog binds to. Add and edit set it, and a successful save replaces
        /// it with a new empty model.
        /// </summary>
        public WellModel CurrentModel { get; set; }

        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand BackCommand { get; set; }




        public event EventHandler OnCompleted;
        public event EventHandler OnBackPressed;
        public WellViewModel()
        {
            ItemsList = new List<WellModel>();
            ItemsCollection = new ObservableCollection<WellModel>();
            AddCommand = new RelayCommand(ExecuteAddCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);


            ItemsCollection = new ObservableCollection<WellModel>();
            // The initial load runs synchronously in the constructor, so construction waits for
            // Well.Get to return.
            ItemsList = new Well().Get(null);

            foreach (var d in ItemsList)
            {
                ItemsCollection.Add(d);
            }
        }



        /// <summary>
        /// The selected list item itself becomes CurrentModel, so changes in the dialog alter the
        /// object already in ItemsCollection. A parameter that is not a WellModel makes the cast
        /// throw.
        /// </summary>
        private void ExecuteEditCommand(object obj)
        {
            CurrentModel = (WellModel)obj;

            frmAddEditPipeDetail window = new frmAddEditPipeDetail();
            window.DataContext = this;
            window.ShowDialog();
        }

   
        /// <summary>
        /// A blank model enters ItemsCollection only after a successful save.
        /// </summary>
        private void ExecuteAddCommand(object obj)
        {
            CurrentModel = new WellModel();

            frmAddEditPipeDetail window = new frmAddEditPipeDetail();
            window.DataContext = this;
            window.ShowDialog();
        }

        /// <summary>
        /// RetVal of 0 or less means the save failed; 1 means saved but not synced; 2 or more means
        /// saved and synced. For example, RetVal 1 adds the well to the list, shows the sync
        /// failure, then resets CurrentModel and raises OnCompleted.
        /// </summary>
        private void ExecuteSaveCommand(object obj)
        {
            frmSyncProgress progressBar = new frmSyncProgress();
            progressBar.Show();

            Task.Factory.StartNew(() =>
            {
                int RetVal = new Well().InsertUpdate(CurrentModel);
                //New Record
                if (RetVal > 0)
                {
                    //Add to the collection
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // A well is added only when no item with the same Id is listed, so saving
                        // an edited well does not duplicate it.
                        if (ItemsCollection.Count(x => x.Id == CurrentModel.Id) <= 0)
                            ItemsCollection.Add(CurrentModel);
                        progressBar.ItemName = "Well";
                    });

                    if (RetVal >= 2)
                    {
                        //Close progressbar
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            new Alerts().ShowNotification("New Well Record Saved and Synced Successfully", true);
                        });
                    }
                    else
                    {
                        //Close progressbar
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            new Alerts().ShowNotification("Failed to Sync Well to Server.", false);
                        });
                    }

                    //Reset the model
                    CurrentModel = new WellModel();
                    // Raised on the background thread with true as sender and null args, so
                    // handlers touching the UI must use the dispatcher.
                    OnCompleted?.Invoke(true, null);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        
                        new Alerts().ShowNotification("Failed to Save the record. Please See Exception Logs for recent ativity", false);
                    });
                   
                }
            });
        }
        private void ExecuteBackCommand(object obj)
        {
            // Raised with null sender and args; the host decides where back leads.
            OnBackPressed?.Invoke(null, null);
        }
    }
}
