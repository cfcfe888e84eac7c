/*
 * Extends the base user record with two trees of folder paths, a blacklist and a whitelist, and
 * decides from them whether a file or folder may be listed or sent. Each tree is a
 * PathPartInfoDictionary of PathPartInfo nodes, one node per path part, where a node without
 * children stands for a whole listed folder. FillPathParts builds a tree from lines of text. Write
 * and the reading constructor store both trees after the base record. IsPathAllowed normalizes a
 * path and walks it down both trees through HasPath.
 */
using System;
using XSystem.IO;
using System.IO;
using System.ComponentModel;
using System.Reflection;
using NetHelper;
using System.Collections.Generic;
using System.Text;

namespace RenroVik
{
	public partial class IOUserInfo : UserInfo
	{
		/// <summary>
		/// Bit flags combined with | and passed to the base record as an int.
		/// </summary>
		public const PermissionTypes DEFAULT_REQUIRED_PERMISSIONS =
			PermissionTypes.CanDelete | PermissionTypes.CanOpenOnPC | PermissionTypes.CanRename |
			PermissionTypes.CanDownload | PermissionTypes.CanUpload | PermissionTypes.CanCreateNewFolder |
			PermissionTypes.CanGetDirectoryContent | PermissionTypes.CanExecutePrefinedCommands;

		/// <summary>
		/// A single shared instance whose trees start empty, so only these permission bits limit
		/// it.
		/// </summary>
		public static readonly IOUserInfo DEFAULT = new IOUserInfo("RemoteUser", "1234", (int)DEFAULT_REQUIRED_PERMISSIONS);
		/// <summary>
		/// One node of a path tree: Name is a single path part and Parts holds the parts below it,
		/// and a node with no Parts marks the end of a listed path.
		/// </summary>
		public class PathPartInfo
		{
			public PathPartInfo Parent
			{
				get;
				private set;
			}
			public string Name
			{
				get;
				private set;
			}

			public PathPartInfoDictionary Parts
			{
				get;
				private set;
			}


			public PathPartInfo(string name, PathPartInfo parent)
			{
				this.Name = name;
				this.Parent = parent;
				this.Parts = new PathPartInfoDictionary(this);
			}

			/// <summary>
			/// Reads the name, then the child count and the children, recursively, in the reverse
			/// of Write. The stream must be positioned at a node written by Write.
			/// </summary>
			public PathPartInfo(EndianBinaryReader br, PathPartInfo parent)
			{
				this.Name = br.ReadString();
				this.Parent = parent;
				this.Parts = new PathPartInfoDictionary(this);

				this.Parts.ReadChildren(br);
			}

			public void Write(EndianBinaryWriter bw)
			{
				bw.Write(this.Name);
				this.Parts.WriteChildren(bw);
			}

			/// <summary>
			/// A leaf rebuilds its full path by inserting each ancestor name plus separator at the
			/// same start position, so leaf B under A under C: yields C:\A\B on Windows. Returns
			/// true when it only recursed and false when it wrote a leaf, which tells the caller to
			/// add the terminating '/'.
			/// </summary>
			internal bool ToString(StringBuilder sb)
			{
				if (this.Parts.Count > 0)
				{
					this.Parts.ToString(sb);
					return true;
				}

				int pos = sb.Length;
				sb.Append(this.Name);
				for (PathPartInfo i = this.Parent; i != null; i = i.Parent)
				{
					sb.Insert(pos, i.Name + Path.DirectorySeparatorChar);
				}
				return false;
			}
		}

		public partial class PathPartInfoDictionary : Dictionary<string, PathPartInfo>
		{
			public PathPartInfoDictionary(PathPartInfo parent)
			{
				this.Parent = parent;
			}

			public PathPartInfo Parent
			{
				get;
				private set;
			}

			/// <summary>
			/// The new node's Parent is this dictionary's owner node. Lookup uses the default
			/// comparer, so it is case-sensitive, unlike HasPath.
			/// </summary>
			public PathPartInfo GetOrAddPartInfo(string name)
			{
				PathPartInfo info;
				if (!this.TryGetValue(name, out info))
				{
					info = new PathPartInfo(name, this.Parent);
					this[name] = info;
				}
				return info;
			}

			public PathPartInfo GetPartInfo(string name)
			{
				PathPartInfo info;
				if (!this.TryGetValue(name, out info))
					return null;
				return info;
			}


			/// <summary>
			/// Writes the count as an int, then each child depth-first, the layout ReadChildren
			/// expects.
			/// </summary>
			public void WriteChildren(EndianBinaryWriter bw)
			{
				bw.Write(this.Count);
				foreach (var subPair in this)
					subPair.Value.Write(bw);
			}

			/// <summary>
			/// Clears first, so reading replaces the contents rather than merging. Children get
			/// this dictionary's owner as Parent.
			/// </summary>
			public void ReadChildren(EndianBinaryReader br)
			{
				this.Clear();

				int n = br.ReadInt32();
				for (int i = 0; i < n; i++)
				{
					PathPartInfo subInfo = new PathPartInfo(br, this.Parent);
					this[subInfo.Name] = subInfo;
				}
			}

			public override string ToString()
			{
				StringBuilder sb = new StringBuilder();
				this.ToString(sb);
				return sb.ToString();
			}

			/// <summary>
			/// Writes the leaf paths one after another, each followed by '/', for example
			/// C:\A/C:\B/.
			/// </summary>
			public void ToString(StringBuilder sb)
			{
				foreach (var kvp in this)
				{
					if (!kvp.Value.ToString(sb))
						sb.Append("/");
				}
			}
		}

		private PathPartInfoDictionary whiteParts;
		public PathPartInfoDictionary WhiteParts
		{
			get
			{
				return this.whiteParts;
			}
			private set
			{
				this.whiteParts = value;
			}
		}

		private PathPartInfoDictionary blackParts;
		public PathPartInfoDictionary BlackParts
		{
			get
			{
				return this.blackParts;
			}
			private set
			{
				this.blackParts = value;
			}
		}


		public IOUserInfo()
			: base()
		{
			this.WhiteParts = new PathPartInfoDictionary(null);
			this.BlackParts = new PathPartInfoDictionary(null);
		}

		public IOUserInfo(string userName, string password, int permissions)
			: base(userName, password, permissions)
		{
			this.WhiteParts = new PathPartInfoDictionary(null);
			this.BlackParts = new PathPartInfoDictionary(null);
		}

		/// <summary>
		/// After the base record, version 1 gains the predefined-commands permission, and from
		/// version 2 the whitelist and then the blacklist follow. Any other version keeps empty
		/// trees.
		/// </summary>
		public IOUserInfo(EndianBinaryReader br, int version)
			: base(br, version)
		{
			this.WhiteParts = new PathPartInfoDictionary(null);
			this.BlackParts = new PathPartInfoDictionary(null);
			if (version == 1)
				this.Permissions |= (int)PermissionTypes.CanExecutePrefinedCommands;
			if (version >= 2)
			{
				this.WhiteParts.ReadChildren(br);
				this.BlackParts.ReadChildren(br);
			}
		}

		private static bool HasPath(string[] pathParts, PathPartInfoDictionary container, bool isBlack)
		{
			return HasPath(pathParts, 0, container, isBlack);
		}

		/// <summary>
		/// Matches one part per level. Reaching a leaf means the path lies inside a listed folder.
		/// Running out of parts first means the path is an ancestor of a listed folder, which
		/// counts as found for the whitelist, so the user can browse down to it, but not for the
		/// blacklist, so only the folder itself is blocked. Example: with C:\Users\Public listed,
		/// C:\Users is found in the whitelist but not in the blacklist.
		/// </summary>
		private static bool HasPath(string[] pathParts, int index, PathPartInfoDictionary container, bool isBlack)
		{
			if (index >= pathParts.Length)
				return !isBlack;

			// Iterates instead of looking up by key so the comparison can ignore case, and keeps
			// trying siblings that differ only in case.
			foreach (var kvp in container)
			{
				if (!string.Equals(kvp.Key, pathParts[index], StringComparison.OrdinalIgnoreCase))
					continue;

				if (kvp.Value.Parts.Count == 0)
					return true;

				if (HasPath(pathParts, index + 1, kvp.Value.Parts, isBlack))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Writes both trees after the base record, the layout the reading constructor reads for
		/// version 2 and later.
		/// </summary>
		public override void Write(EndianBinaryWriter bw)
		{
			base.Write(bw);
			this.WhiteParts.WriteChildren(bw);
			this.BlackParts.WriteChildren(bw);
		}

		public bool GetPermission(PermissionTypes type)
		{
			return this.GetPermissionInt((int)type);
		}

		public void SetPermission(PermissionTypes type)
		{
			this.SetPermissionInt((int)type);
		}

		public static bool GetPermission(int permissions, PermissionTypes type)
		{
			return GetPermissionInt(permissions, (int)type);
		}

		/// <summary>
		/// Six flags as bools in a fixed order that the reader must mirror.
		/// </summary>
		public void WritePermissions(EndianBinaryWriter bw)
		{
			bw.Write(this.GetPermission(PermissionTypes.CanDelete));
			bw.Write(this.GetPermission(PermissionTypes.CanRename));
			bw.Write(this.GetPermission(PermissionTypes.CanDownload));
			bw.Write(this.GetPermission(PermissionTypes.CanUpload));
			bw.Write(this.GetPermission(PermissionTypes.CanOpenOnPC));
			bw.Write(this.GetPermission(PermissionTypes.CanCreateNewFolder));
		}

		/// <summary>
		/// Writes one record per enum value: true, then a label from its Description attribute or
		/// else its name, then whether the user has it. A final false ends the list. The cast to
		/// int[] requires PermissionTypes to have int as its underlying type.
		/// </summary>
		internal void WriteLabeledPermissions(XBigEndianBinaryWriter bw)
		{
			Type type = typeof(PermissionTypes);
			int[] p = (int[])Enum.GetValues(type);

			for (int i = 0; i < p.Length; i++)
			{
				if (p[i] == (int)PermissionTypes.BitIsValid)
					continue;

				PermissionTypes pt = (PermissionTypes)p[i];
				FieldInfo info = type.GetField(pt.ToString());
				if (info.IsSpecialName)
					continue;

				string desc = "";
				object[] attrs = info.GetCustomAttributes(typeof(DescriptionAttribute), false);
				if (attrs.Length > 0)
					desc = ((DescriptionAttribute)attrs[0]).Description;

				bw.Write(true);
				bw.Write(!string.IsNullOrEmpty(desc) ? desc : pt.ToString());

				bw.Write(this.GetPermissionInt(p[i]));
			}

			bw.Write(false);
		}

		private static char[] delims = new char[] { Path.DirectorySeparatorChar };

		/// <summary>
		/// A path that Path.GetFullPath rejects is denied. The blacklist is checked first. An empty
		/// whitelist allows everything not blacklisted, while a non-empty one allows only listed
		/// folders, their contents and their ancestors.
		/// </summary>
		private bool IsPathAllowed(string fullpath)
		{
			try
			{
				fullpath = Path.GetFullPath(fullpath);
			}
			catch (Exception)
			{
				return false;
			}

			// Splitting the normalized path yields parts such as C:, Users and Public, one for
			// each tree level.
			string[] pathParts = fullpath.Split(delims, StringSplitOptions.RemoveEmptyEntries);
			if (this.BlackParts.Count > 0)
				if (HasPath(pathParts, this.BlackParts, true))
					return false;

			if (this.WhiteParts.Count > 0)
				if (!HasPath(pathParts, this.WhiteParts, false))
					return false;
			return true;
		}

		/// <summary>
		/// Rebuilds the tree from scratch. Blank lines are skipped and shared prefixes merge into
		/// one branch. A listed folder stays a leaf that covers its whole subtree, so C:\A together
		/// with C:\A\B lists only C:\A, whichever line comes first.
		/// </summary>
		public static void FillPathParts(string[] paths, PathPartInfoDictionary container)
		{
			container.Clear();
			for (int i = 0; i < paths.Length; i++)
			{
				string path = paths[i].Trim();
				if (path.Length != 0)
				{
					// Lines are not passed through Path.GetFullPath, so a line takes effect only
					// if its parts match the normalized form used by IsPathAllowed.
					string[] pathParts = path.Split(delims, StringSplitOptions.RemoveEmptyEntries);
					PathPartInfoDictionary subParts = container;
					PathPartInfo info = null;
					foreach (var pathPart in pathParts)
					{
						info = subParts.GetPartInfo(pathPart);
						// A line inside a folder listed before it adds nothing.
						if (info != null && info.Parts.Count == 0)
							break;
						info = subParts.GetOrAddPartInfo(pathPart);
						subParts = info.Parts;
					}
					// The listed folder drops the lines inside it that came before.
					if (info != null)
						info.Parts.Clear();
				}
			}
		}

		/// <summary>
		/// Each Can... check applies the same blacklist and whitelist test to a full path.
		/// </summary>
		public bool CanUseDirectoryContent(string fullPath)
		{
			return this.IsPathAllowed(fullPath);
		}

		public bool CanSendThisDir(DirectoryInfo info)
		{
			return IsPathAllowed(info.FullName);
		}

		public bool CanSendThisFile(string filePath)
		{
			return IsPathAllowed(filePath);
		}

		public bool CanSendThisFile(FileInfo info)
		{
			return this.IsPathAllowed(info.FullName);
		}
	}
}
