using JalvaTor.Framework.exception;

namespace JalvaTor.Brivaria_certificate.util
{
    /// <summary>
    /// Thrown when no free reference number is left in the workstation's range.
    /// </summary>
    public class ReferenceNrGenerateException : AppException
    {
        public ReferenceNrGenerateException(string message) : base(message)
        {
        }
    }
}
