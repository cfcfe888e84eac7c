// Stand-in for the XSystem.IO library's PIDL, the Windows shell's item id. Here Ptr is a GCHandle to the
// item's full path: GCHandle.FromIntPtr(Ptr).Target as string gives the path back (the shell image list
// stand-in does so). The handle is never freed, since a Ptr may outlive its PIDL; one small string a call.
using System;
using System.Runtime.InteropServices;

namespace XSystem.IO
{
    public class PIDL
    {
        internal PIDL(string fullPath)
        {
            this.Ptr = GCHandle.ToIntPtr(GCHandle.Alloc(fullPath));
        }

        public IntPtr Ptr { get; private set; }
    }
}
