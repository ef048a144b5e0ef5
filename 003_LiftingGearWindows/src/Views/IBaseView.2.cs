/*
 * Contract for views that can navigate back or to the home view.
 */
using System.Windows.Controls;

namespace LiftingGear_Windows.Views
{
    public interface IBaseView
    {
        void GoBack();
        void GoHome();
    }
}
