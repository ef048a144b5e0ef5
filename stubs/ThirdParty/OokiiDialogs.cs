// Stand-in for Ookii.Dialogs.Wpf, which no package registry here serves.
// Written from the program's own calls, not from the library's source: thin wrappers over WPF's own dialogs.
using System.Windows;
using Microsoft.Win32;

namespace Ookii.Dialogs.Wpf
{
    public class VistaSaveFileDialog
    {
        public string Filter { get; set; }
        public string FileName { get; set; }

        public bool? ShowDialog()
        {
            var dialog = new SaveFileDialog { Filter = Filter, FileName = FileName };
            bool? result = dialog.ShowDialog();
            FileName = dialog.FileName;
            return result;
        }
    }

    public class VistaFolderBrowserDialog
    {
        public string SelectedPath { get; set; }

        public bool? ShowDialog(Window owner)
        {
            var dialog = new OpenFolderDialog { FolderName = SelectedPath };
            bool? result = dialog.ShowDialog(owner);
            SelectedPath = dialog.FolderName;
            return result;
        }
    }
}
