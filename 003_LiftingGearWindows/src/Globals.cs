/*
 * Holds app-wide static state: the server base URL, file paths under the user's Personal folder,
 * the current organization and an NLog logger. It also has two helpers: a count of whole months
 * between two dates, and a deep copy made by a DataContractSerializer round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace LiftingGear_Windows
{
    public class Globals
    {
        public static string BASE_URL = "";
        public static string ErrorLogFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\DORVERIX\\errlogs.txt";
        public static string SettingsFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\DORVERIX\\settings.config";
        public static string SyncLogFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\DORVERIX\\synclogs.txt";
        public static string BASE_DIR = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\DORVERIX\\";
        public static DORVERIX.Entities.OrganizationSettingModel CurrentOrganization = new DORVERIX.Entities.OrganizationSettingModel();
        public static bool IsLoadTestChecked = false;
        public static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public List<string> MenuNames { get; set; }

        public static int GetMonthsBetween(DateTime from, DateTime to)
        {
            // Swaps the arguments so the result is never negative.
            if (from > to) return GetMonthsBetween(to, from);

            var monthDiff = Math.Abs((to.Year * 12 + (to.Month - 1)) - (from.Year * 12 + (from.Month - 1)));

            // Drops one month if the day of the month has not been reached. For Jan 31 to Mar 1,
            // monthDiff is 2, but Jan 31 plus two months is Mar 31, which is later than Mar 1, so
            // the result is 1.
            if (from.AddMonths(monthDiff) > to || to.Day < from.Day)
            {
                return monthDiff - 1;
            }
            else
            {
                return monthDiff;
            }
        }

        public static T Clone<T>(T source)
        {
            // Checks the static type T, not the runtime type of source.
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            // Don't serialize a null object, simply return the default for that object
            if (Object.ReferenceEquals(source, null)) return default(T);

            // Writing and then reading the object gives a new, separate object graph.
            DataContractSerializer formatter = new DataContractSerializer(typeof(T));
            Stream stream = new MemoryStream();
            formatter.WriteObject(stream, source);
            // Rewinds the stream so that ReadObject starts at the beginning.
            stream.Seek(0, SeekOrigin.Begin);
            return (T)formatter.ReadObject(stream);
        }
    }
}
