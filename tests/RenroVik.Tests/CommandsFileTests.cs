using System;
using System.IO;
using System.Linq;
using System.Text;
using XSystem.IO;
using Xunit;

namespace RenroVik.Tests
{
    public class CommandsFileTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public CommandsFileTests()
        {
            Directory.CreateDirectory(this.dir);
        }

        public void Dispose()
        {
            Directory.Delete(this.dir, true);
        }

        [Fact]
        public void SavedCommandsOpenWithEveryFieldAndAreNotPlainText()
        {
            string path = Path.Combine(this.dir, "data", "this.dat");
            CommandInfoDictionary.DefaultFilePath = path;
            CommandInfoDictionary commands = new CommandInfoDictionary();
            commands.OpenDefaultFile();
            Assert.Equal(4, commands.Count);
            commands.AddCommandInfo(new CommandInfo(Guid.NewGuid(), "Backup", "/usr/bin/rsync -a /home /backup", false, CommandInfo.DisplayNameTypes.ShowName));

            // The first save creates the data folder.
            using (Messages messages = new Messages())
            {
                commands.SaveDefault();
                Assert.Empty(messages.Shown);
            }
            Assert.DoesNotContain("rsync", Encoding.UTF8.GetString(File.ReadAllBytes(path)));

            CommandInfoDictionary opened = new CommandInfoDictionary();
            opened.Open(path);
            Assert.Equal(commands.Keys.OrderBy(k => k), opened.Keys.OrderBy(k => k));
            foreach (CommandInfo info in commands.Values)
            {
                CommandInfo read = opened[info.ID];
                Assert.Equal(info.Name, read.Name);
                Assert.Equal(info.Command, read.Command);
                Assert.Equal(info.HasWindow, read.HasWindow);
                Assert.Equal(info.DisplayNameType, read.DisplayNameType);
            }
        }

        [Fact]
        public void WrongVersionOrGarbageFilesShowTheErrorAndGiveTheSamples()
        {
            MemoryStream stream = new MemoryStream();
            EndianBinaryWriter writer = new EndianBinaryWriter(EndianBitConverter.Little, stream);
            writer.Write(7);
            writer.Write(0);
            string wrongVersion = Path.Combine(this.dir, "v7.dat");
            File.WriteAllBytes(wrongVersion, BCCypher.Encrypt(stream.ToArray()));
            string garbage = Path.Combine(this.dir, "garbage.dat");
            File.WriteAllBytes(garbage, Encoding.ASCII.GetBytes("this is not a commands file at all"));

            foreach (string path in new[] { wrongVersion, garbage })
            {
                using (Messages messages = new Messages())
                {
                    CommandInfoDictionary commands = new CommandInfoDictionary();
                    commands.Open(path);
                    Assert.Single(messages.Shown);
                    Assert.Equal(new[] { "WPS Spreadsheet Editor", "WordPad", "Command Prompt", "REG" }, commands.Values.Select(c => c.Name));
                }
            }
        }
    }
}
