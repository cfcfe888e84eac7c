using System;

namespace RenroVik
{
    public static class Program
    {
        /// <summary>
        /// Windows Forms and its common dialogs need a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            new SingleInstanceController().Run(args);
        }

        public static void ReportException(Exception e)
        {
            BCBugReport.ShowDialog(e, "The server could not start its main window.");
        }
    }
}
