// Stand-in for the XSystem.Core library's CustomException: an exception carrying a message meant for the user.
using System;

namespace XSystem.Core
{
    public class CustomException : Exception
    {
        public CustomException(string message)
            : base(message)
        {
        }
    }
}
