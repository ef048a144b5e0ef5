using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using LiftingGear_Windows.ViewModels.ItemInspection;
using Ookii.Dialogs.Wpf;
using iTextSharp.text;
using iTextSharp.text.pdf;
using DORVERIX.Entities;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucVisualItems.xaml
    /// </summary>
    public partial class ucVisualItems : UserControl
    {
        /// <summary>
        /// All behaviour of this view comes from its XAML markup and bindings; the code-behind only
        /// builds the element tree.
        /// </summary>
        public ucVisualItems()
        {
            InitializeComponent();
        }
    }
}
