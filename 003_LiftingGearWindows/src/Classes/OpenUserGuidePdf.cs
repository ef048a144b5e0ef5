/*
 * Shows the bundled user guide PDF. The resource bytes are written to a fixed file name in the
 * temp folder, replacing any earlier copy. The file is then opened in the first browser found at a
 * known install path, or with the shell's default handler for .pdf when none is found. Missing
 * resource data and any exception are reported in an error message box rather than thrown to the
 * caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

using LiftingGear_Windows.Properties;

namespace LiftingGear_Windows.Classes
{
    public class OpenUserGuidePdf
    {
        public void OpenPdfForUserGuide()
        {
            try
            {
                byte[] pdfBytes = LiftingGear_Windows.Properties.Resources.DORVERIX_Desktop_Basics_Steps;
                if (pdfBytes != null && pdfBytes.Length > 0)
                {
                    string  newFilePath = Path.Combine(Path.GetTempPath(), "DORVERIX_Desktop_Basics_Steps.pdf");
                    // WriteAllBytes overwrites an existing file. If a viewer still holds that file
                    // open, the write can throw, and the catch shows it in the message box.
                    File.WriteAllBytes(newFilePath, pdfBytes);

                    string chromePath = GetChromePath();
                    // A non-empty path is checked again with File.Exists before the browser is
                    // started with the quoted temp path.
                    if (!string.IsNullOrEmpty(chromePath) && File.Exists(chromePath))
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo
                        {
                            FileName = chromePath,
                            Arguments = $"\"{newFilePath}\"",  // Open the specific PDF in the browser
                            UseShellExecute = false
                        };
                        Process.Start(startInfo);
                    }
                    else
                    {
                        // UseShellExecute must be true for a document path: the shell then picks
                        // the associated application, while a direct process start of a .pdf would
                        // fail.
                        ProcessStartInfo startInfo = new ProcessStartInfo(newFilePath)
                        {
                            UseShellExecute = true  // Open with the default PDF viewer
                        };
                        Process.Start(startInfo);
                    }
                }
                else
                {
                    MessageBox.Show("PDF not found in resources!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to open PDF: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns the first existing executable from a fixed list that covers several browsers,
        /// checked in the listed order. It returns an empty string when none exists, which sends
        /// the caller to the shell fallback.
        /// </summary>
        private string GetChromePath()
        {
            // Common paths where a browser might be installed
            string[] possiblePaths = {
            // Chrome paths
                @"C:\Program Files\Google\Chrome\Application\chrome.exe",
                @"C:\Program Files (x86)\Google\Chrome\Application\chrome.exe",

                // Firefox paths
                @"C:\Program Files\Mozilla Firefox\firefox.exe",
                @"C:\Program Files (x86)\Mozilla Firefox\firefox.exe",

                // Edge paths
                @"C:\Program Files (x86)\Microsoft\Edge\Application\msedge.exe",
                @"C:\Program Files\Microsoft\Edge\Application\msedge.exe",

                // Opera paths
                @"C:\Program Files\Opera\launcher.exe",
                @"C:\Program Files (x86)\Opera\launcher.exe"
        };

            foreach (string path in possiblePaths)
            {
                if (File.Exists(path))
                    return path;
            }

            return string.Empty;
        }
    }
}
