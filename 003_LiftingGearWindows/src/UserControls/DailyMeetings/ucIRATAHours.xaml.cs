using DORVERIX.Data;
using DORVERIX.Data.DataDapper;
using DORVERIX.Data.DataDapper.DailyMeeting;
using DORVERIX.Data.DataDapper.LiftingGear;
using DORVERIX.Data.DataDapper.WorldSites;
using DORVERIX.Data.DataSQLiteSL.Entities;
using DORVERIX.Data.DataSQLiteSL.Entities.Companies;
using DORVERIX.Data.DataSQLiteSL.Entities.Customers;
using DORVERIX.Data.DataSQLiteSL.Entities.DailyMeeting;
using DORVERIX.Data.DataSQLiteSL.Entities.Interfaces;
using DORVERIX.Data.DataSQLiteSL.Entities.Inventory;
using DORVERIX.Data.DataSQLiteSL.Entities.NotesTypes;
using DORVERIX.Data.DataSQLiteSL.Entities.Tests;
using DORVERIX.Data.DataSQLiteSL.Entities.Users;
using DORVERIX.Data.DataSQLiteSL.Entities.WorldSites;
using DORVERIX.Data.DataSQLiteSL.Repositories.DailyMeetings;
using DORVERIX.Data.DataSQLiteSL.Repositories.WorldSites;
using LiftingGear_Windows.UserControls.Settings;
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;
using DORVERIX.Data.DataSQLiteSL.GenericQuery;
using LiftingGear_Windows.Classes;
using DORVERIX.Data.DataDapper.WorldSites.IRATA;
using DORVERIX.Data.DataSQLiteSL.Entities.WorldSites.IRATA;
using DORVERIX.Data.DataSQLiteSL.Repositories.WorldSites.IRATA;


namespace LiftingGear_Windows.UserControls.DailyMeetings
{
    /// <summary>
    /// Interaction logic for ucIRATAHours.xaml
    /// </summary>
    public partial class ucIRATAHours : System.Windows.Controls.UserControl
    {
        #region ATTRIBUTES
        #endregion ATTRIBUTES

        #region INITIALISATIONS
        public ucIRATAHours()
        {
            // InitializeComponent loads the XAML and assigns the dataGridItems and gridLoading
            // fields, so any code that touches them must come after this call or it will find them
            // null. Because gridLoading is declared after the DataGrid in the same Grid cell, it
            // is drawn on top of dataGridItems whenever it is visible.
            InitializeComponent();
        }
        #endregion INITIALISATIONS


        #region CONTROLLES
        private void dataGridItems_CurrentCellChanged(object sender, EventArgs e)
        {
        }
        private void ZentanorCombo_Loaded(object sender, RoutedEventArgs e)
        {
        }



        #endregion CONTROLLES
    }
}
