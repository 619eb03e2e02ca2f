/*
 * Defines the exception type for failed database access, carrying a message and an optional inner
 * exception, and marked serializable so it can cross serialization boundaries.
 */
namespace Lorsalia.Utilities.Generic
{
    using System;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    [Serializable]
    [RequiresBackwardCompatibility]
    public class DatabaseAccessException : Exception
    {
        public DatabaseAccessException()
        {
        }

        public DatabaseAccessException(string message) : base(message)
        {
        }

        public DatabaseAccessException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data; the serialization formatter calls it when
        /// deserializing.
        /// </summary>
        protected DatabaseAccessException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Adds no fields of its own, so the base call alone writes everything needed for the
        /// deserializing constructor to restore the exception.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Always call the base class function!
            base.GetObjectData(info, context);
        }
    }
}
