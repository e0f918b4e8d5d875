namespace JalvaTor.Framework.exception
{
    /// <summary>
    /// A model failed validation; the message is the resource key of the broken rule.
    /// </summary>
    public class AppValidateException : AppException
    {
        public AppValidateException(string messageKey) : base(messageKey)
        {
        }
    }
}
