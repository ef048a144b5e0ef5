/*
 * Restricts keystrokes in a TextBox to measurement-style input: digits, one '.', one '/', and the
 * quote key, where an apostrophe and a double quote may each appear once. It also exposes rig, job
 * and client IDs that read and write FetchDataParam's static fields directly, so every caller
 * shares the same values.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Controls;

namespace VelteVel.Classes
{
    public static class Validations
    {
        public static void KeyDown(KeyEventArgs e, TextBox MyText)
        {
            // Shift is read from the global keyboard state, not from e, because the Key value is
            // the same whether or not Shift is held.
            var ShiftKey = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            // Allows numbers only
            if ((ShiftKey && e.Key != Key.Oem7) || !((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) ||
                (e.Key >= Key.D0 && e.Key <= Key.D9) ||
                e.Key == Key.OemPeriod || e.Key == Key.Oem2 || e.Key == Key.LeftShift ||
                e.Key == Key.Oem7 || e.Key == Key.Right || e.Key == Key.Left ||
                e.Key == Key.Back || e.Key == Key.Tab))
            {
                // Marking the event handled stops the character from reaching the TextBox. With
                // Shift held, only the quote key gets past the first check.
                e.Handled = true;
            }
            else
            {
                //Allows numbers containing decimal "." or double quote ""
                string Peek = e.Key == Key.Oem7 ? (ShiftKey ? "\"" : "'") : e.Key.ToString();

                // A second period is refused, so after typing 3.5 another '.' is blocked.
                if (e.Key == Key.OemPeriod && MyText.Text.Contains("."))
                {
                    e.Handled = true;
                }
                else if (e.Key == Key.Oem7 && MyText.Text.Contains(Peek))
                {
                    // Peek is ' or " depending on Shift, so 5'3" is allowed, but a second
                    // apostrophe is refused.
                    e.Handled = true;
                }
                // Allow a single '/' for fractions.
                else if (e.Key == Key.Oem2 && MyText.Text.Contains("/"))
                {
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Read as rig and job by UTG_Item_InspectionsApi: the job scope the fetch chose
        /// (FetchDataParam), 0 until a fetch or a stored session sets it.
        /// </summary>
        public static int ComboRigID { get => LiftingGear_Windows.Models.FetchDataParam.rigId; set => LiftingGear_Windows.Models.FetchDataParam.rigId = value; }
        /// <summary>
        /// Writing here changes FetchDataParam.jobNo itself, so the new value is what
        /// UTG_Item_InspectionsApi reads next.
        /// </summary>
        public static int ComboJobID { get => LiftingGear_Windows.Models.FetchDataParam.jobNo; set => LiftingGear_Windows.Models.FetchDataParam.jobNo = value; }
        /// <summary>
        /// Same pass-through to FetchDataParam.clientId.
        /// </summary>
        public static int ClientID { get => LiftingGear_Windows.Models.FetchDataParam.clientId; set => LiftingGear_Windows.Models.FetchDataParam.clientId = value; }

    }
}
