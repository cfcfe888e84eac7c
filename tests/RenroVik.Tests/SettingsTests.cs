using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using RenroVik.Properties;
using XSystem.WinControls;
using Xunit;

namespace RenroVik.Tests
{
    public class SettingsTests : IDisposable
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private static readonly string Name = Path.GetFileNameWithoutExtension(Application.ExecutablePath);

        public SettingsTests()
        {
            Settings.Default.Reset();
        }

        public void Dispose()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Close();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RunKey))
                key.DeleteValue(Name, false);
            Settings.Default.Reset();
        }

        private static object RunEntry()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RunKey))
                return key.GetValue(Name);
        }

        private static SettingsDialog Open()
        {
            SettingsDialog dialog = new SettingsDialog();
            dialog.Show();
            return dialog;
        }

        [Fact]
        public void RunOnStartupMinimizedWritesTheRunEntryAndUncheckingRemovesIt()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RunKey))
                key.SetValue(Name, "/elsewhere/" + Name + ".exe");
            using (Messages messages = new Messages())
            {
                SettingsDialog dialog = Open();
                CheckGroupBox runOnStartup = Ui.Get<CheckGroupBox>(dialog, "checkGroupBox1");
                EnumEditor modes = Ui.Get<EnumEditor>(dialog, "enumEditor1");
                Assert.False(runOnStartup.Checked);
                Assert.False(modes.Enabled);
                runOnStartup.Checked = true;
                Assert.Equal(new[] { "  Normal", "  Minimized" }, modes.Controls.Cast<Control>().Select(c => c.Text));
                Assert.Equal((long)StartupTypes.Normal, modes.EnumValue);
                ((RadioButton)modes.Controls[1]).PerformClick();
                dialog.Close();
                Assert.Equal(Application.ExecutablePath, RunEntry());
                Settings.Default.Reload();
                Assert.Equal(StartupTypes.Minimized, Utils.GetStartupType());

                dialog = Open();
                runOnStartup = Ui.Get<CheckGroupBox>(dialog, "checkGroupBox1");
                Assert.True(runOnStartup.Checked);
                Assert.True(((RadioButton)Ui.Get<EnumEditor>(dialog, "enumEditor1").Controls[1]).Checked);
                runOnStartup.Checked = false;
                dialog.Close();
                Assert.Null(RunEntry());
                Settings.Default.Reload();
                Assert.Equal(StartupTypes.None, Utils.GetStartupType());
                Assert.Empty(messages.Shown);
            }
        }

        [Fact]
        public void UpdateChoicesAreSavedOnCloseAndShownAgain()
        {
            string shown = "radioButton1";
            bool search = true;
            foreach (var (radio, result, check) in new[] { ("radioButton2", DialogResult.Yes, false), ("radioButton3", DialogResult.No, true), ("radioButton1", DialogResult.None, false) })
            {
                SettingsDialog dialog = Open();
                Assert.True(Ui.Get<RadioButton>(dialog, shown).Checked);
                Assert.Equal(search, Ui.Get<CheckBox>(dialog, "checkBox1").Checked);
                Ui.Get<RadioButton>(dialog, radio).PerformClick();
                Ui.Get<CheckBox>(dialog, "checkBox1").Checked = check;
                dialog.Close();
                Settings.Default.Reload();
                Assert.Equal(result, Settings.Default.Confirm2WeekUpdateResult);
                Assert.Equal(check, Settings.Default.AutoCheckForNewVersion);
                shown = radio;
                search = check;
            }
        }
    }
}
