/*
 * Pushes a message onto the main window's shared snackbar queue for display.
 */
using System.Windows.Controls;

namespace LiftingGear_Windows.Classes
{
    public class Alerts
    {
        public void ShowNotification(string message, bool success)
        {
            MainWindow.snackbar.MessageQueue.Enqueue(message);
        }
    }
}
