/*
 * Navigation contract a view implements: step back or return home.
 */
namespace LiftingGear_Windows.Views
{
    public interface IBaseView
    {
        void GoBack();
        void GoHome();
    }
}
