using System;

namespace JalvaTor.Framework.exception
{
    /// <summary>
    /// A received file could not be read.
    /// </summary>
    public class AppParseException : AppException
    {
        public AppParseException(string messageKey, Exception inner) : base(messageKey, inner)
        {
        }
    }
}
