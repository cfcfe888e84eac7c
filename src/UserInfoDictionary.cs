using System;
using System.Collections.Generic;
using System.IO;
using XSystem.Core;
using XSystem.IO;

namespace RenroVik {

    /// <summary>
    /// The accounts by user name, ignoring case, kept encrypted in the accounts file.
    /// </summary>
    public class UserInfoDictionary : Dictionary<string, IOUserInfo> {

        /// <summary>
        /// Version 1 files are still read; they hold no folder lists.
        /// </summary>
        private const int CURRENT_FORMAT_VERSION = 2;

        public static string DefaultFilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "LordeNix", "RenroVik", "data", "users.dat"
        );

        public UserInfoDictionary()
            : base(StringComparer.OrdinalIgnoreCase) {
        }

        /// <summary>
        /// A copy of the default account, so that editing it leaves IOUserInfo.DEFAULT as it is.
        /// </summary>
        private void LoadDefault() {
            Clear();
            AddUserInfo(new IOUserInfo(IOUserInfo.DEFAULT.UserName, IOUserInfo.DEFAULT.Password, IOUserInfo.DEFAULT.Permissions));
        }

        public void Open(string filePath) {
            try {
                Clear();
                byte[] bytes = BCCypher.Decrypt(File.ReadAllBytes(filePath));

                MemoryStream stream = new MemoryStream(bytes);
                EndianBinaryReader binaryIO = new EndianBinaryReader(EndianBitConverter.Little, stream);
                int version = binaryIO.ReadInt32();
                if (version < 1 || version > CURRENT_FORMAT_VERSION) {
                    throw new CustomException("Unsupported accounts file (version is incorrect)");
                }

                int count = binaryIO.ReadInt32();
                for (int i = 0; i < count; i++) {
                    AddUserInfo(new IOUserInfo(binaryIO, version));
                }
                stream.Close();
            } catch (Exception e) {
                CoreTools.ShowError(e);
                LoadDefault();
            }
        }

        public void OpenDefaultFile() {
            if (File.Exists(DefaultFilePath)) {
                Open(DefaultFilePath);
                return;
            }
            LoadDefault();
        }

        public void SaveDefault() {
            Directory.CreateDirectory(Path.GetDirectoryName(DefaultFilePath));
            Save(DefaultFilePath);
        }

        public void Save(string filePath) {
            try {
                MemoryStream stream = new MemoryStream();
                EndianBinaryWriter binaryIO = new EndianBinaryWriter(EndianBitConverter.Little, stream);
                binaryIO.Write(CURRENT_FORMAT_VERSION);
                binaryIO.Write(this.Count);
                foreach (IOUserInfo info in this.Values) {
                    info.Write(binaryIO);
                }

                byte[] hideBytes = BCCypher.Encrypt(stream.ToArray());
                stream.Close();
                if (hideBytes != null) {
                    File.WriteAllBytes(filePath, hideBytes);
                }
            } catch (Exception e) {
                CoreTools.ShowError(e);
            }
        }

        public void AddUserInfo(IOUserInfo info) {
            this[info.UserName] = info;
        }
    }
}
