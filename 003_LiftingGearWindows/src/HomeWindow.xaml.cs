/*
 * A window that only loads its XAML. Its Loaded and mouse-down handlers are empty, so it adds no
 * behaviour beyond its markup.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows
{
    /// <summary>
    /// Interaction logic for HomeWindow.xaml
    /// </summary>
    public partial class HomeWindow : Window
    {
        public HomeWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnShowMenu_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
