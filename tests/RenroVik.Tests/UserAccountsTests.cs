using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using XSystem.IO;
using XSystem.WinControls;
using XSystem.WinControls.ListViews;
using Xunit;

namespace RenroVik.Tests
{
    public class UserAccountsTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string music;
        private readonly string privateMusic;

        public UserAccountsTests()
        {
            this.music = Path.Combine(this.dir, "Data", "Music");
            this.privateMusic = Path.Combine(this.music, "Private");
            Directory.CreateDirectory(this.privateMusic);
            // DefaultFilePath is static and is pointed into this test's own folder.
            UserInfoDictionary.DefaultFilePath = Path.Combine(this.dir, "data", "users.dat");
        }

        public void Dispose()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Close();
            Directory.Delete(this.dir, true);
        }

        private static UserAccountEditor NewEditor(IOUserInfo info, UserInfoDictionary users, string name, string password)
        {
            UserAccountEditor editor = new UserAccountEditor(info, users);
            Ui.Get<XTextBox>(editor, "userName_TB").Text = name;
            Ui.Get<XTextBox>(editor, "pass_TB").Text = password;
            // Shown, so that okay_BTN.PerformClick takes effect.
            editor.Show();
            return editor;
        }

        [Fact]
        public void AccountsAreAddedRenamedDeletedAndKeptInTheirFile()
        {
            UserInfoDictionary users = new UserInfoDictionary();
            users.OpenDefaultFile();
            // A file that does not exist yet yields exactly one default account.
            IOUserInfo remote = Assert.Single(users.Values);
            Assert.Equal("RemoteUser", remote.UserName);
            Assert.Equal("1234", remote.Password);
            Assert.Equal(383, remote.Permissions);

            // Yes confirms the delete below. The same answer goes to every box.
            using (Messages messages = new Messages(DialogResult.Yes))
            using (UserAccountsEditor accounts = new UserAccountsEditor(users))
            {
                accounts.Show();
                foreach (string name in new[] { "alice", "bob" })
                {
                    Ui.WhenShown<UserAccountEditor>(editor =>
                    {
                        Ui.Get<XTextBox>(editor, "userName_TB").Text = name;
                        Ui.Get<XTextBox>(editor, "pass_TB").Text = "pw-" + name;
                        editor.okay_BTN.PerformClick();
                    });
                    // The editor answer is queued before the click because the editor opens inside
                    // it.
                    Ui.Click(accounts, "button1");
                }
                FastObjectListView list = Ui.Get<FastObjectListView>(accounts, "listview");
                // Three entries: the default account plus the two added here.
                Assert.Equal(3, list.VirtualListSize);

                // The row index is taken from users.Values, so the list is expected to keep the
                // dictionary's order.
                list.SelectedIndex = users.Values.ToList().FindIndex(u => u.UserName == "alice");
                Ui.WhenShown<UserAccountEditor>(editor =>
                {
                    Ui.Get<XTextBox>(editor, "userName_TB").Text = "carol";
                    Ui.Get<XTextBox>(editor, "pass_TB").Text = "secret";
                    editor.okay_BTN.PerformClick();
                });
                // Activating a row opens the editor for the selected account. Here alice is
                // renamed to carol.
                Ui.Call(accounts, "listview_ItemActivate", list, EventArgs.Empty);

                list.SelectedIndex = users.Values.ToList().FindIndex(u => u.UserName == "bob");
                Ui.Click(accounts, "button2");
                // The delete confirmation is the only box shown during the whole run.
                Assert.Single(messages.Shown);
                accounts.Close();
            }

            UserInfoDictionary reopened = new UserInfoDictionary();
            reopened.OpenDefaultFile();
            // After reopening, the renamed key is stored under its new name, and "CAROL" finds it,
            // so lookups ignore case.
            Assert.Equal(new[] { "carol", "RemoteUser" }, reopened.Keys.OrderBy(k => k));
            Assert.Equal("secret", reopened["CAROL"].Password);
            Assert.Equal(383, reopened["carol"].Permissions);
        }

        [Fact]
        public void EditorRefusesBlankAndTakenNames()
        {
            UserInfoDictionary users = new UserInfoDictionary();
            users.AddUserInfo(new IOUserInfo("alice", "a", 383));
            users.AddUserInfo(new IOUserInfo("bob", "b", 383));
            using (Messages messages = new Messages())
            {
                // A blank name, a name taken in another case, and a rename onto another account
                // are each refused with their own message. Nothing changes.
                NewEditor(null, users, "   ", "x").okay_BTN.PerformClick();
                NewEditor(null, users, "ALICE", "x").okay_BTN.PerformClick();
                NewEditor(users["bob"], users, "alice", "x").okay_BTN.PerformClick();
                Assert.Equal(new[] { "A username is required.", "The username \"ALICE\" is already taken.", "The username \"alice\" is already taken." }, messages.Shown);
            }
            Assert.Equal(new[] { "alice", "bob" }, users.Keys);

            // Renaming an account to its own name in another case is allowed.
            UserAccountEditor sameNameOtherCase = NewEditor(users["bob"], users, "Bob", "y");
            sameNameOtherCase.okay_BTN.PerformClick();
            Assert.Equal("Bob", users["bob"].UserName);
        }

        [Fact]
        public void FolderRulesAreSetInTheAdvancedEditorAndAppliedOnOkOnly()
        {
            UserInfoDictionary users = new UserInfoDictionary();
            IOUserInfo user = new IOUserInfo("dave", "d", 383);
            users.AddUserInfo(user);
            UserAccountEditor editor = NewEditor(user, users, "dave", "d");
            EnumEditor permissions = Ui.Get<EnumEditor>(editor, "enumEditor1");
            Button advanced = Ui.Get<Button>(editor, "directoriesPref_BTN");
            // Without CanGetDirectoryContent the folder rules button is hidden.
            permissions.EnumValue = 383 & ~(int)PermissionTypes.CanGetDirectoryContent;
            Assert.False(advanced.Visible);
            permissions.EnumValue = 383;
            Assert.True(advanced.Visible);

            Ui.WhenShown<DirectoriesPermissionsEditor>(folders =>
            {
                Ui.Get<TextBox>(folders, "allowed_TB").Lines = new[] { this.music };
                Ui.Get<TextBox>(folders, "blocked_TB").Lines = new[] { this.privateMusic };
                folders.Close();
            });
            advanced.PerformClick();
            // Closing the folder editor has not applied its lists yet. Only the account editor's
            // OK does.
            Assert.Empty(user.WhiteParts);
            editor.okay_BTN.PerformClick();
            editor.Close();

            users.SaveDefault();
            UserInfoDictionary reopened = new UserInfoDictionary();
            reopened.OpenDefaultFile();
            IOUserInfo read = reopened["dave"];
            // The allowed folder covers its subtree, and the blocked folder is cut out of it. A
            // file beside the allowed folder is refused.
            Assert.True(read.CanSendThisFile(Path.Combine(this.music, "song.mp3")));
            Assert.False(read.CanSendThisFile(Path.Combine(this.privateMusic, "secret.mp3")));
            Assert.False(read.CanSendThisFile(Path.Combine(this.dir, "Data", "other.txt")));
            // The parent of an allowed folder can still be listed, but the blocked folder cannot
            // be sent.
            Assert.True(read.CanUseDirectoryContent(Path.Combine(this.dir, "Data")));
            Assert.False(read.CanSendThisDir(new DirectoryInfo(this.privateMusic)));

            DirectoriesPermissionsEditor shown = new DirectoriesPermissionsEditor(read);
            Assert.Equal(new[] { this.music }, Ui.Get<TextBox>(shown, "allowed_TB").Lines);
            Assert.Equal(new[] { this.privateMusic }, Ui.Get<TextBox>(shown, "blocked_TB").Lines);
        }

        [Fact]
        public void EmptyListsPlaceNoLimitAndEachListedFolderCoversItsSubtree()
        {
            IOUserInfo user = new IOUserInfo("erin", "e", 383);
            // With both lists empty, any path may be sent.
            Assert.True(user.CanSendThisFile("/etc/hostname"));
            string data = Path.Combine(this.dir, "Data");
            string song = Path.Combine(this.music, "song.mp3");

            // A line inside a listed folder takes nothing from it, whichever comes first.
            foreach (string[] lines in new[] { new[] { this.music, "  ", data }, new[] { data, this.music } })
            {
                // Each call replaces the list's contents; the narrower list filled after the loop
                // proves it.
                IOUserInfo.FillPathParts(lines, user.WhiteParts);
                Assert.True(user.CanSendThisFile(Path.Combine(data, "other.txt")));
                Assert.True(user.CanSendThisFile(song));
                Assert.False(user.CanSendThisFile("/etc/hostname"));
            }
            IOUserInfo.FillPathParts(new[] { this.music }, user.WhiteParts);
            Assert.False(user.CanSendThisFile(Path.Combine(data, "other.txt")));
            // The parent of the only allowed folder stays listable.
            Assert.True(user.CanUseDirectoryContent(data));

            // An empty array clears the allowed list.
            IOUserInfo.FillPathParts(new string[0], user.WhiteParts);
            foreach (string[] lines in new[] { new[] { this.music, this.privateMusic }, new[] { this.privateMusic, this.music } })
            {
                // Blocking a folder blocks its subtree whatever order the lines come in, and its
                // parent stays listable.
                IOUserInfo.FillPathParts(lines, user.BlackParts);
                Assert.False(user.CanSendThisFile(song));
                Assert.True(user.CanUseDirectoryContent(data));
            }
            IOUserInfo.FillPathParts(new[] { this.privateMusic }, user.BlackParts);
            Assert.True(user.CanSendThisFile(song));
            Assert.False(user.CanSendThisFile(Path.Combine(this.privateMusic, "secret.mp3")));
        }

        [Fact]
        public void VersionOneAccountsGainTheCommandsPermission()
        {
            // Builds a file in the version one layout, encrypted like the default file.
            MemoryStream stream = new MemoryStream();
            EndianBinaryWriter writer = new EndianBinaryWriter(EndianBitConverter.Little, stream);
            writer.Write(1);
            writer.Write(1);
            new NetHelper.UserInfo("old", "pw", (int)(PermissionTypes.CanDownload | PermissionTypes.CanGetDirectoryContent)).Write(writer);
            // The assignment also redirects DefaultFilePath to this file for the read below.
            File.WriteAllBytes(UserInfoDictionary.DefaultFilePath = Path.Combine(this.dir, "v1.dat"), BCCypher.Encrypt(stream.ToArray()));

            UserInfoDictionary users = new UserInfoDictionary();
            users.OpenDefaultFile();
            IOUserInfo old = users["old"];
            Assert.Equal("pw", old.Password);
            // CanExecutePrefinedCommands was not written but is granted on reading. The written
            // flags are kept as they were.
            Assert.True(old.GetPermission(PermissionTypes.CanExecutePrefinedCommands));
            Assert.True(old.GetPermission(PermissionTypes.CanDownload));
            Assert.False(old.GetPermission(PermissionTypes.CanDelete));
            Assert.Empty(old.WhiteParts);
        }

        [Fact]
        public void PopupIsPlacedUnderItsRowAndKeptOnScreen()
        {
            Rectangle screen = Screen.PrimaryScreen.WorkingArea;
            // A row well inside the screen puts the popup at the row's own location.
            Assert.Equal(new Point(10, 30), MasterEditor.GetLocation(new Rectangle(10, 30, 100, 20), new Size(218, 163)));
            Point nearCorner = MasterEditor.GetLocation(new Rectangle(screen.Width - 50, screen.Height - 10, 50, 10), new Size(218, 163));
            // Near the corner the 218×163 popup is moved back so it ends at the working area's
            // width and height.
            Assert.Equal(new Point(screen.Width - 218, screen.Height - 163), nearCorner);
        }
    }
}
