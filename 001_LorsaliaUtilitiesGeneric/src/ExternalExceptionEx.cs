/*
 * Wraps a Win32 error code in an ExternalException whose message adds the system text for that
 * code and the code itself. When no code is given, it uses the last Win32 error.
 */
using System;
using System.Runtime.InteropServices;

namespace Lorsalia.Utilities.Generic
{
    [System.Serializable, RequiresBackwardCompatibility]
    internal class ExternalExceptionEx : ExternalException
    {
        public ExternalExceptionEx() { }

        /// <summary>
        /// Takes the code from the last P/Invoke error, so construct it straight after the failing
        /// native call; the assertion rejects a zero code.
        /// </summary>
        public ExternalExceptionEx(string message) : base(message, Marshal.GetLastWin32Error()) { DebuggingNoTranslate.AlwaysAssert(this.ErrorCode != 0); }
        public ExternalExceptionEx(string message, int errorCode) : base(message, errorCode) { DebuggingNoTranslate.AlwaysAssert(this.ErrorCode != 0); }

        protected ExternalExceptionEx(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) { base.GetObjectData(info, context); }

        public override string Message
        {
            get {return String.Format("{0}\n{1} (#{2})", base.Message.Trim(), new System.ComponentModel.Win32Exception(ErrorCode).Message.Trim(), ErrorCode); }
        }
    }
}
