/*
 * Opens the bundled user-guide PDF. It copies the PDF bytes from the project resources to a fixed
 * file name in the user's temp folder. It then starts the first browser found at a list of known
 * install paths with that file. If none is found, the shell opens the file with its default
 * handler. Any failure is shown in an error message box instead of being thrown.
 */
using LiftingGear_Windows.Properties;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace LiftingGear_Windows.Classes
{
    public class OpenUserGuidePdf
    {
        public void OpenPdfForUserGuide()
        {
            try
            {
                byte[] pdfBytes = Resources.DORVERIX_Desktop_Basics_Steps;

                if (pdfBytes == null || pdfBytes.Length == 0)
                {
                    MessageBox.Show("PDF not found in resources!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                string tempFilePath = Path.Combine(Path.GetTempPath(), "DORVERIX_Desktop_Basics_Steps.pdf");
                // Overwrites any earlier copy at the same path, so each call refreshes the file.
                File.WriteAllBytes(tempFilePath, pdfBytes);

                string chromePath = GetChromePath();
                if (!string.IsNullOrEmpty(chromePath) && File.Exists(chromePath))
                {
                    // The path is quoted so that spaces in the temp folder path don't split it
                    // into several arguments.
                    Process.Start(new ProcessStartInfo(chromePath, $"\"{tempFilePath}\"") { UseShellExecute = false });
                }
                else
                {
                    Process.Start(new ProcessStartInfo(tempFilePath) { UseShellExecute = true });
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to open PDF: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns the first path in the list that exists, checked in order: Chrome, Firefox, Edge,
        /// then Opera, each under both Program Files folders. Returns an empty string when none
        /// exists.
        /// </summary>
        string GetChromePath()
        {
            string[] chromePaths = new string[]
            {
                @"C:\Program Files\Google\Chrome\Application\chrome.exe",
                @"C:\Program Files (x86)\Google\Chrome\Application\chrome.exe",
                @"C:\Program Files\Mozilla Firefox\firefox.exe",
                @"C:\Program Files (x86)\Mozilla Firefox\firefox.exe",
                @"C:\Program Files (x86)\Microsoft\Edge\Application\msedge.exe",
                @"C:\Program Files\Microsoft\Edge\Application\msedge.exe",
                @"C:\Program Files\Opera\launcher.exe",
                @"C:\Program Files (x86)\Opera\launcher.exe"
            };

            foreach (var path in chromePaths)
            {
                if (File.Exists(path))
                    return path;
            }

            return string.Empty;
        }
    }
}
