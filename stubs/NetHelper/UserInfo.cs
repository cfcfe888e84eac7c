// Stand-in for the NetHelper library's UserInfo: a user account (name, password, permission bits) that
// round-trips through EndianBinaryReader/Writer as name, password, permissions.
using XSystem.IO;

namespace NetHelper
{
    public class UserInfo
    {
        public UserInfo()
            : this(string.Empty, string.Empty, 0)
        {
        }

        public UserInfo(string name, string password, int permissions)
        {
            this.UserName = name;
            this.Password = password;
            this.Permissions = permissions;
        }

        /// <summary>
        /// The version is for subclasses; every version starts with the same three fields.
        /// </summary>
        public UserInfo(EndianBinaryReader br, int version)
        {
            this.UserName = br.ReadString();
            this.Password = br.ReadString();
            this.Permissions = br.ReadInt32();
        }

        public string UserName { get; set; }

        public string Password { get; set; }

        public int Permissions { get; set; }

        public static bool GetPermissionInt(int permissions, int type)
        {
            return (permissions & type) == type;
        }

        public bool GetPermissionInt(int type)
        {
            return GetPermissionInt(this.Permissions, type);
        }

        public void SetPermissionInt(int type)
        {
            this.Permissions |= type;
        }

        public virtual void Write(EndianBinaryWriter bw)
        {
            bw.Write(this.UserName);
            bw.Write(this.Password);
            bw.Write(this.Permissions);
        }
    }
}
