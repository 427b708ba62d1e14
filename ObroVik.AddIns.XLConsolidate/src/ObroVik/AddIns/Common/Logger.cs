using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ObroVik.AddIns.Common
{
    /// <summary>
    /// Appends the add-in's caught exceptions to a log file in the user's local application data.
    /// </summary>
    [ComVisible(false)]
    public class Logger
    {
        private static Logger instance;
        private readonly string fileName;
        private readonly string header;

        public Logger(string productName, string productVersion, bool isCollection, bool enabled)
        {
            this.header = productName + " " + productVersion + (isCollection ? " (collection)" : string.Empty);
            this.fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), productName, "log.txt");
            instance = this;
        }

        /// <summary>
        /// The last logger created, or a general one when none has been made yet.
        /// </summary>
        public static Logger Instance
        {
            get { return instance ?? new Logger("AddIns", string.Empty, false, true); }
        }

        public void AddException(string place, Exception ex)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(this.fileName));
                File.AppendAllText(this.fileName, string.Format("{0:u} {1} {2}: {3}{4}", DateTime.Now, this.header, place, ex, Environment.NewLine));
            }
            catch (Exception)
            {
                // A log that cannot be written must not break the add-in.
            }
        }
    }
}
