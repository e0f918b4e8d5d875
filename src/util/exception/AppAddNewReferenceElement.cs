/*
 * Application exception type that only passes its message to AppException.
 */
using JalvaTor.Framework.exception;

namespace JalvaTor.Brivaria_certificate.util.exception
{
    class AppAddNewReferenceElement : AppException
    {
        public AppAddNewReferenceElement(string message) : base(message)
        {
        }
    }
}
