/*
 * Shows the exception report dialog on its own STA thread and blocks the caller until the dialog
 * is closed, so it can be called from any thread.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace RenroVik {

    public static class BCBugReport {

        public static void ShowDialog(Exception e, string devMessage) {
            // How to show a form from a different thread than the main thread
            ThreadStart ts = new ThreadStart(() => {
                CreateExceptionDialog(e, devMessage);
                
            });
            Thread thread = new Thread(ts) { IsBackground = false };
            // Windows Forms dialogs need a single-threaded apartment, and the apartment state must
            // be set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
        }

        private static void CreateExceptionDialog(Exception e, string devMessage) {
            BugInfo info = new BugInfo(e, devMessage);
            new BugReportDialog(RenroVik.Properties.Resources.renrovikforms, info).ShowDialog();
        }
        
    }

}
