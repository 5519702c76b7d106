namespace TelviDor.Shared.Exceptions
{
    /// <summary>
    /// A rule of the business was broken; the message is meant for the user.
    /// </summary>
    public class BusinessException : Exception
    {
        public BusinessException(string message) : base(message)
        {
        }
    }
}
