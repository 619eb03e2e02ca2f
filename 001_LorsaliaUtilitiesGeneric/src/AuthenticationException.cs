using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// ErrorId and NoNextStepAvailable travel through serialization along with the base Exception
    /// data.
    /// </summary>
    [RequiresBackwardCompatibility]
    [Serializable()]
    public class AuthenticationException : Exception
    {
        public AuthenticationErrorId ErrorId { get; private set; }
        public bool NoNextStepAvailable { get; private set; }

        public enum WindowsErrorId
        {
            ERROR_NO_SUCH_DOMAIN = 1355,
        }
        /// <summary>
        /// Leaves ErrorId at its default value and NoNextStepAvailable false.
        /// </summary>
        public AuthenticationException() : base() { }

        public AuthenticationException(string reason, bool noNextStep, AuthenticationErrorId id, Exception inner = null)
            : base(reason, inner)
        {
            DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrWhiteSpace(reason));
            NoNextStepAvailable = noNextStep;
            ErrorId = id;
        }

        /// <summary>
        /// A wrapped inner exception is always reported as InternalError with no next step.
        /// </summary>
        public AuthenticationException(string reason, Exception inner)
            : base(reason, inner)
        {
            DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrWhiteSpace(reason));
            DebuggingNoTranslate.AlwaysAssert(inner != null);
            NoNextStepAvailable = true;
            ErrorId = AuthenticationErrorId.InternalError;
        }

        protected AuthenticationException(SerializationInfo info, StreamingContext context) : base(info, context) {
            ErrorId = (AuthenticationErrorId)info.GetValue("ErrorId", typeof(AuthenticationErrorId));
            NoNextStepAvailable = info.GetBoolean("NoNextStepAvailable");
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These names must match the ones read in the serialization constructor. Renaming them
            // breaks reading previously serialized data.
            info.AddValue("ErrorId", ErrorId);
            info.AddValue("NoNextStepAvailable", NoNextStepAvailable);
            base.GetObjectData(info, context);
        }
    }
}
