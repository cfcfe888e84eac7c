// Stand-in for the XSystem.IO library's XFile: MIME type lookup, handed on to System.Web.MimeMapping.
using System.Web;

namespace XSystem.IO
{
    public static class XFile
    {
        /// <summary>
        /// Takes an extension with its dot, as Path.GetExtension gives it; unknown ones give
        /// "application/octet-stream".
        /// </summary>
        public static string GetMimeType(string extension)
        {
            return MimeMapping.GetMimeMapping("file" + extension);
        }
    }
}
