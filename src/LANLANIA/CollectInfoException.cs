/*
 * A sealed exception type with the usual message and inner-exception constructors, which code can
 * throw and catch separately from other exceptions.
 */
using System;
using System.Runtime.Serialization;

namespace LANLANIA
{
    [Serializable]
    public sealed class CollectInfoException : Exception, ISerializable
    {
        public CollectInfoException()
        {
        }

        public CollectInfoException(string message) : base(message)
        {
        }

        public CollectInfoException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Binary serialization calls this constructor through reflection when it rebuilds the
        /// exception, so it can stay private in a sealed class.
        /// </summary>
        private CollectInfoException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
