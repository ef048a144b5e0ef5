/*
 * Code-behind for the HIMP add/edit form. The constructor gives the current thread a culture whose
 * short date pattern is day-month-year. Two mouse handlers open attached files through the shell.
 * One handles an AddInspFile bound straight to an image. The other handles an image bound to an
 * ItemDetailViewModel, whose Tag picks the file slot. Failures are shown in message boxes rather
 * than thrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.IO;
using DORVERIX.Entities;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System.Globalization;
using System.Threading;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace LiftingGear_Windows.UserControls.HIMP
{
    /// <summary>
    /// Interaction logic for ucHIMPAddEdit.xaml
    /// </summary>
    public partial class ucHIMPAddEdit : System.Windows.Controls.UserControl
    {
        public ucHIMPAddEdit()
        {
            InitializeComponent();
            // A culture created from the current name is writable, so its date pattern can be
            // changed even when the current culture object is read-only.
            CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture(CultureInfo.CurrentCulture.Name);
            // Set the date format to dd-MM-yyyy
            cultureInfo.DateTimeFormat.ShortDatePattern = "dd-MM-yyyy";
            // This changes only this thread's culture, and the change stays after the control is
            // gone. For example, a date with day 5 and month 3 then prints as 05-03 followed by
            // the four-digit year.
            Thread.CurrentThread.CurrentCulture = cultureInfo;
        }

        private void FileImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)    
        {
            Image image = sender as Image;
            if (image?.DataContext is AddInspFile file)
            {
                try
                {
                    if (!string.IsNullOrEmpty(file.FileUrl))
                    {
                        // UseShellExecute hands the path or URL to the shell, which opens it with
                        // the associated program instead of starting it as an executable.
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = file.FileUrl,
                            UseShellExecute = true
                        });
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Unable to open file: " + ex.Message);
                }
            }

        }
        #region Bitmap
        /// <summary>
        /// The image's DataContext must be an ItemDetailViewModel with a current item; otherwise
        /// the click is ignored without a message.
        /// </summary>
        private void Image_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image image = sender as Image;
                if (image?.DataContext is ItemDetailViewModel vm && vm.CurrentItem != null)
                {
                    // The Tag set in XAML picks the slot: "Slot1" gives FileSlot1 and "Slot2"
                    // gives FileSlot2. Any other tag falls to the default and ends in the
                    // missing-file message.
                    string slot = image.Tag?.ToString();
                    // An empty or missing Tag returns silently, unlike an unknown tag.
                    if (string.IsNullOrEmpty(slot)) return;

                    AddInspFile file = null;
                    switch (slot)
                    {
                        case "Slot1":
                            file = vm.CurrentItem.FileSlot1;
                            break;
                        case "Slot2":
                            file = vm.CurrentItem.FileSlot2;
                            break;
                        default:
                            file = null;
                            break;
                    }

                    if (file == null)
                    {
                        MessageBox.Show("File not found for this slot.", "Missing File", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    string localPath = file.FileUrl;

                    if (string.IsNullOrEmpty(localPath))
                    {
                        MessageBox.Show("No valid file path found.", "Invalid File", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    // A path that exists on the local disk is opened directly.
                    if (File.Exists(localPath))
                    {
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = localPath,
                            UseShellExecute = true
                        });
                    }
                    // if the file is not on the local disk, open it by its URL
                    else if (string.IsNullOrEmpty(file.FileUrl) == false)
                    {
                        // This branch is reached for any non-empty FileUrl that is not on disk,
                        // such as a web address, which the shell opens in its default handler.
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = file.FileUrl,
                            UseShellExecute = true
                        });
                    }
                    else
                    {
                        MessageBox.Show("File not found locally or on the server.", "File Missing", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the lookup or the shell ends here as an error box instead of
                // reaching the dispatcher.
                MessageBox.Show("Unable to open file.\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion Bitmap
    }
}
