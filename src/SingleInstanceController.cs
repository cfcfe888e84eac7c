/*
 * Runs the application as a single instance. On first start it asks once for EULA acceptance, and
 * for a normal startup it shows a connection dialog before creating the main window. If either
 * step is declined or throws, a hidden form that closes itself stands in, so the application ends
 * without showing a window. A later launch is routed to the running instance, which reshows a
 * hidden main window and comes to the foreground.
 */
namespace RenroVik
{
    using System;
    using Microsoft.VisualBasic.ApplicationServices;
    using System.Windows.Forms;
    using XSystem.Core;

    public class SingleInstanceController : WindowsFormsApplicationBase
    {
        public SingleInstanceController()
        {
            // Later launches raise StartupNextInstance in this process instead of running as a
            // second copy.
            this.IsSingleInstance = true;
            base.StartupNextInstance += new StartupNextInstanceEventHandler(this.this_StartupNextInstance);
        }

        protected override void OnCreateMainForm()
        {
            try
            {
                bool isStartAbandoned = false;
                // Acceptance is saved to user settings, so the EULA shows only until it has been
                // accepted once.
                if (!Properties.Settings.Default.HasAcceptedEula)
                {
                    DialogResult choice = new EulaDialog().ShowDialog();
                    if (DialogResult.OK == choice)
                    {
                        Properties.Settings.Default.HasAcceptedEula = true;
                        Properties.Settings.Default.Save();
                    }
                    else
                    {
                        isStartAbandoned = true;
                    }
                }
                if (!isStartAbandoned)
                {
                    StartupTypes startupType = Utils.GetStartupType();
                    // The connection dialog appears for Normal or for the enum's default value;
                    // any other startup type goes straight to the main window.
                    if ((StartupTypes.Normal == startupType) || (default(StartupTypes) == startupType))
                    {
                        using (ConnectionMain connection = new ConnectionMain())
                        {
                            if (DialogResult.OK != connection.ShowDialog())
                            {
                                isStartAbandoned = true;
                            }
                        }
                    }
                }
                if (isStartAbandoned)
                {
                    this.SetEmptyForm();
                }
                else
                {
                    this.MainForm = new Main();
                }
            }
            catch (Exception exception)
            {
                // Any exception during startup also ends in the self-closing empty form, after the
                // error is shown and reported.
                this.SetEmptyForm();
                CoreTools.ShowError(exception);
                Program.ReportException(exception);
            }
        }

        /// <summary>
        /// Gives the base class a main form to run even when startup was abandoned; closing it on
        /// Load ends the application without a visible window.
        /// </summary>
        private void SetEmptyForm()
        {
            this.MainForm = new Form();
            this.MainForm.Visible = false;
            this.MainForm.Load += new EventHandler(this.EmptyForm_Load);
        }

        private void EmptyForm_Load(object sender, EventArgs e)
        {
            this.MainForm.Close();
        }

        private void this_StartupNextInstance(object sender, StartupNextInstanceEventArgs e)
        {
            if (this.MainForm != null)
            {
                // Only a hidden main window is restored; a visible one is just brought to the
                // foreground below.
                if (!this.MainForm.Visible)
                {
                    ((Main) this.MainForm).Reappear();
                }
            }
            else
            {
                CoreTools.ShowInfo("Server is not properly set-up. Please manually close any extra instances or restart.");
            }
            e.BringToForeground = true;
        }
    }
}
