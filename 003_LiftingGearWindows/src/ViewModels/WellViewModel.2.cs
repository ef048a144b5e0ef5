/*
 * Manages the list of wells. The constructor loads the stored wells into an observable collection,
 * Add opens a modal dialog bound to this view model with a fresh CurrentModel, and Save writes
 * CurrentModel on a background task while a progress window is shown. Every UI update from that
 * task goes through the application dispatcher. OnCompleted and OnBackPressed let the owner react
 * to a successful save or to Back.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace LiftingGear_Windows.ViewModels
{
    public class WellViewModel
    {

        public List<WellModel> ItemsList { get; set; }
        public ObservableCollection<WellModel> ItemsCollection { get; set; }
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
            // The data layer is called with a null filter, and each returned well is copied into
            // ItemsCollection for binding.
            ItemsList = new Well().Get(null);
            foreach (WellModel _model in ItemsList)
            {
                ItemsCollection.Add(_model);
            }
        }

        private void ExecuteEditCommand(object obj)
        {
        }

        private void ExecuteAddCommand(object obj)
        {
            CurrentModel = new WellModel();

            // The dialog gets this view model as its DataContext, so its Save and Back commands
            // act on the CurrentModel created just above; ShowDialog blocks until it closes.
            var telForm = new frmAddEditPipeDetail();
            telForm.DataContext = this;
            telForm.ShowDialog();
        }

        private void ExecuteSaveCommand(object obj)
        {
            frmSyncProgress progressBar = new frmSyncProgress();
            progressBar.Show();

            // The insert runs off the UI thread, which is why the collection, the progress window
            // and the alerts are only touched inside Dispatcher.Invoke.
            Task.Factory.StartNew(() =>
            {
                int resVal = new Well().InsertUpdate(CurrentModel);

                if (resVal > 0)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // The well is added only when no entry has the same Id, so saving an
                        // already listed well does not add a duplicate.
                        if (ItemsCollection.Count(x => x.Id == CurrentModel.Id) <= 0)
                            ItemsCollection.Add(CurrentModel);
                        progressBar.ItemName = "Well";
                    }));

                    // A return of 1 counts as saved locally but shows the sync-failure notice; 2
                    // or more shows the saved-and-synced notice.
                    if (resVal >= 2)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            progressBar.Close();
                            new Alerts().ShowNotification("New Well Record Saved and Synced Successfully", true);
                        }));
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            progressBar.Close();
                            new Alerts().ShowNotification("Failed to Sync Well to Server.", false);
                        }));
                    }


                    // CurrentModel is reset and OnCompleted is raised with true as the sender,
                    // both on the background thread.
                    CurrentModel = new WellModel();
                    OnCompleted?.Invoke(true, null);
                }
                else
                {
                    // A return of zero or less closes the progress window and shows the failure
                    // notice, and CurrentModel is kept as it was.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        progressBar.Close();
                        new Alerts().ShowNotification("Failed to Save the record. Please See Exception Logs for recent ativity", false);
                    }));
                }
            });

        }


        private void ExecuteBackCommand(object obj)
        {
            // Raised with a null sender and null arguments; the owner decides what Back does.
            OnBackPressed?.Invoke(null, null);
        }
    }
}
