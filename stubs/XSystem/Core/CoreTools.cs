// Stand-in for the XSystem.Core library's CoreTools: message boxes, error output and process start.
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace XSystem.Core
{
    public static class CoreTools
    {
        /// <summary>
        /// Test seam: when set, every message goes here instead of to a message box, and its
        /// answer is used as the box's result.
        /// </summary>
        public static Func<string, MessageBoxButtons, MessageBoxIcon, DialogResult> MessageHandler { get; set; }

        public static void ShowInfo(string message)
        {
            Show(message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowError(Exception exception)
        {
            Show(exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static bool ShowQuestion(string question)
        {
            return Show(question, "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public static void WriteError(Exception exception)
        {
            Console.Error.WriteLine(exception);
        }

        public static void RunProcess(string fileName)
        {
            try
            {
                Process.Start(fileName)?.Dispose();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Func<string, MessageBoxButtons, MessageBoxIcon, DialogResult> handler = MessageHandler;
            if (handler != null)
            {
                return handler(text, buttons, icon);
            }
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}
