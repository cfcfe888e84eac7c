// Stand-in for the XSystem.IO library's XPath: path joining.
using System.IO;

namespace XSystem.IO
{
    public static class XPath
    {
        public static string CombinePath(string dir, string name)
        {
            return Path.Combine(dir, name);
        }
    }
}
