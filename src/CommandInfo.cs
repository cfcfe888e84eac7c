using System;
using XSystem.IO;

namespace RenroVik {

    /// <summary>
    /// A predefined command that a phone may run on this PC.
    /// </summary>
    public class CommandInfo {

        /// <summary>
        /// Write stores these as an int, so the existing numbers must not change.
        /// </summary>
        public enum DisplayNameTypes {
            ShowName = 0,
            ShowCommand = 1,
            ShowNamePlusCommand = 2
        }

        public Guid ID { get; private set; }
        public string Name { get; set; }
        public string Command { get; set; }
        public bool HasWindow { get; set; }
        public DisplayNameTypes DisplayNameType { get; set; }

        public CommandInfo(Guid id, string name, string command, bool hasWindow, DisplayNameTypes displayNameType) {
            this.ID = id;
            this.Name = name;
            this.Command = command;
            this.HasWindow = hasWindow;
            this.DisplayNameType = displayNameType;
        }

        public CommandInfo(EndianBinaryReader br, int version) {
            // Sixteen bytes in the layout of Guid.ToByteArray, as Write stores them.
            this.ID = new Guid(br.ReadBytes(16));
            this.Name = br.ReadString();
            this.Command = br.ReadString();
            this.HasWindow = br.ReadBoolean();
            // The cast does no check: an unknown number becomes an unnamed enum value.
            this.DisplayNameType = (DisplayNameTypes)br.ReadInt32();
        }

        /// <summary>
        /// The field order must match the reading constructor exactly.
        /// </summary>
        public void Write(EndianBinaryWriter bw) {
            bw.Write(this.ID.ToByteArray());
            bw.Write(this.Name);
            bw.Write(this.Command);
            bw.Write(this.HasWindow);
            bw.Write((int)this.DisplayNameType);
        }
    }
}
