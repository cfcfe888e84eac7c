using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using XSystem.Core;

namespace RenroVik.Tests
{
    /// <summary>
    /// Records what CoreTools would show, answering each box with the given result.
    /// </summary>
    public sealed class Messages : IDisposable
    {
        /// <summary>
        /// Locked because the handler may be called from any thread.
        /// </summary>
        public readonly List<string> Shown = new List<string>();

        public Messages(DialogResult answer = DialogResult.OK)
        {
            // Replaces a single global handler, so only one Messages may be live at a time.
            // Dispose clears it again.
            CoreTools.MessageHandler = (text, buttons, icon) =>
            {
                lock (this.Shown)
                    this.Shown.Add(text);
                return answer;
            };
        }

        public void Dispose()
        {
            CoreTools.MessageHandler = null;
        }
    }

    /// <summary>
    /// Drives forms the way a user would: acts on a dialog once it is shown, reaches the form's
    /// own controls and handlers.
    /// </summary>
    public static class Ui
    {
        public static void WhenShown<T>(Action<T> act) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread's message loop, including the modal
            // loop of ShowDialog. It can therefore act on a dialog while the call that opened it
            // is still blocked. Call this before that dialog opens.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // The last visible form of the type is the newest one.
                T form = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible);
                if (form != null)
                {
                    // Stopped before act runs, so act runs once even if it pumps messages.
                    timer.Stop();
                    timer.Dispose();
                    act(form);
                }
            };
            timer.Start();
        }

        public static T Get<T>(object owner, string name)
        {
            // GetField does not return private fields declared on a base class, so each base type
            // is searched in turn.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                // DeclaredOnly looks at one level at a time, so the most derived method found
                // first wins.
                MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (method != null)
                    return method.Invoke(owner, args);
            }
            throw new MissingMethodException(owner.GetType().Name, name);
        }

        public static void Click(object owner, string buttonName)
        {
            // PerformClick does nothing while the button cannot be selected, so the form must be
            // shown and the button enabled.
            Get<Button>(owner, buttonName).PerformClick();
        }
    }
}
