using System;

namespace JalvaTor.Framework.exception
{
    /// <summary>
    /// The central office refused a synchronization or could not be reached.
    /// </summary>
    public class AppSyncException : AppException
    {
        public AppSyncException(string messageKey, Exception inner) : base(messageKey, inner)
        {
        }
    }
}
