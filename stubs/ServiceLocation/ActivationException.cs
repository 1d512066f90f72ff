// Stand-in for CommonServiceLocator 1.x (Microsoft.Practices.ServiceLocation.ActivationException): written from this project's callers.
using System;

namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>
    /// Thrown by a service locator when it cannot supply the instance asked for.
    /// </summary>
    [Serializable]
    public class ActivationException : Exception
    {
        public ActivationException()
        {
        }

        public ActivationException(string message) : base(message)
        {
        }

        public ActivationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ActivationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
