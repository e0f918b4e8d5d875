using System;

namespace JalvaTor.Framework.exception
{
    /// <summary>
    /// An application error. The message is a resource key, shown through the global resource
    /// manager.
    /// </summary>
    public class AppException : Exception
    {
        public AppException(string messageKey) : base(messageKey)
        {
        }

        public AppException(string messageKey, Exception inner) : base(messageKey, inner)
        {
        }

        /// <summary>
        /// Wraps another exception and keeps its message key.
        /// </summary>
        public AppException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
