/*
 * Keeps the user's commands keyed by ID and stores them as one encrypted binary file. Save writes
 * a little-endian stream holding a format version, a count and each CommandInfo's own record, then
 * encrypts it. Open decrypts the file, checks the version and reads that many records back. Any
 * failure while opening shows the error and falls back to the built-in example commands, and
 * OpenDefaultFile falls back the same way when the default file is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NetHelper;
using XSystem.Core;
using XSystem.IO;

namespace RenroVik {
    public class CommandInfoDictionary : Dictionary<Guid, CommandInfo> {

        private const int CURRENT_FORMAT_VERSION = 1;

        public static string DefaultFilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            @"LordeNix\RenroVik\data\this.dat"
        );

        /// <summary>
        /// Clear comes first so that a failed Open never leaves file entries mixed with the
        /// examples; each example gets a fresh GUID.
        /// </summary>
        private void LoadDefault() {
            Clear();

            // Add example commands
            AddCommandInfo(new CommandInfo(Guid.NewGuid(), "WPS Spreadsheet Editor", @"""C:\Program Files (x86)\Kingsoft\WPS Office\office6\et.exe""",
                    true, CommandInfo.DisplayNameTypes.ShowNamePlusCommand));
            AddCommandInfo(new CommandInfo(Guid.NewGuid(), "WordPad", @"%systemroot%\system32\write.exe",
                    true, CommandInfo.DisplayNameTypes.ShowNamePlusCommand));
            AddCommandInfo(new CommandInfo(Guid.NewGuid(), "Command Prompt", @"%systemroot%\system32\cmd.exe",
                    false, CommandInfo.DisplayNameTypes.ShowNamePlusCommand));
            AddCommandInfo(new CommandInfo(Guid.NewGuid(), "REG", @"%systemroot%\system32\reg.exe",
                    false, CommandInfo.DisplayNameTypes.ShowNamePlusCommand));
        }

        public void Open(string filePath) {

            // Open
            try {

                // Read file
                byte[] fileBytes = File.ReadAllBytes(filePath);
                // Decryption must come before parsing because Save encrypts the whole serialized
                // buffer, version included.
                byte[] bytes = BCCypher.Decrypt(fileBytes);

                // Read version
                MemoryStream stream = new MemoryStream(bytes);
                EndianBinaryReader binaryIO = new EndianBinaryReader(EndianBitConverter.Little, stream);
                int version = binaryIO.ReadInt32();

                // Validate version
                if (version != CURRENT_FORMAT_VERSION) {
                    throw new CustomException("Unsupported commands file (version is incorrect)");
                }

                // Read count and CommandInfo objects
                int count = binaryIO.ReadInt32();
                for (int i = 0; i < count; i++) {
                    // Entries are added to whatever the dictionary already holds; a duplicate ID
                    // makes Add throw, and the catch then resets to the examples.
                    AddCommandInfo(new CommandInfo(binaryIO, version));
                }

                // Close
                stream.Close();

            } catch (Exception e) {
                CoreTools.ShowError(e);
                LoadDefault();
            }

        }

        public void OpenDefaultFile() {

            // Open
            if (File.Exists(DefaultFilePath)) {

                // Open
                Open(DefaultFilePath);
                return;
            }

            // Load default
            LoadDefault();
        }

        public void SaveDefault() {

            // Save, creating the data folder on the first save
            Directory.CreateDirectory(Path.GetDirectoryName(DefaultFilePath));
            Save(DefaultFilePath);

        }

        public void Save(string filePath) {
            try {

                // Prepare
                MemoryStream stream = new MemoryStream();
                EndianBinaryWriter binaryIO = new EndianBinaryWriter(EndianBitConverter.Little, stream);

                // Write version
                binaryIO.Write(CURRENT_FORMAT_VERSION);

                // Write count and CommandInfo objects
                binaryIO.Write(this.Count);
                // Records are written in the dictionary's enumeration order, and Open reads them
                // back in that order, keyed by each record's ID.
                foreach (CommandInfo info in this.Values) {
                    info.Write(binaryIO);
                }

                // Write file
                byte[] encryptedBytes = BCCypher.Encrypt(stream.ToArray());
                stream.Close();
                // If encryption yields null, nothing is written and any existing file is left as
                // it was.
                if (encryptedBytes != null) {
                    File.WriteAllBytes(filePath, encryptedBytes);
                }

            } catch (Exception e) {
                CoreTools.ShowError(e);
            }

        }

        public void AddCommandInfo(CommandInfo info) {
            // Dictionary.Add throws ArgumentException when the ID is already present, so IDs must
            // be unique.
            Add(info.ID, info);
        }

    }

}
