using System.Windows;
using System.Windows.Controls;


using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;

using Microsoft.Win32;
using NLog;
using RestSharp;

namespace LiftingGear_Windows.UserControls
{
    public partial class ucContainerItems : UserControl
    {


        #region Intialization


        /// <summary>
        /// gridLoading spans both grid rows, so when it is made visible it covers the buttons and
        /// the item list together.
        /// </summary>
        public ucContainerItems()
        {
            InitializeComponent();
           }

         
        #endregion

        #region Event Handling

        #endregion

    }
}
