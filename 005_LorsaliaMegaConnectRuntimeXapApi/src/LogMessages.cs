/*
 * Defines two abstract kinds of log message. Initial messages are built from a level and module,
 * which gives them a new id and timestamp, while update messages are built from an existing
 * message id. Both only forward to CcLoggingBase constructors.
 */
using System;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [Lorsalia.Utilities.Generic.RequiresBackwardCompatibility]
    [Lorsalia.Utilities.Generic.CppJsonQt]
    public abstract class LogMessageInitial : CcLoggingBase
    {
        public LogMessageInitial()
        {
        }

        public LogMessageInitial(PriorityLevel level, string module)
            : base(level, module)
        {
        }
    }

    [Serializable]
    [Lorsalia.Utilities.Generic.RequiresBackwardCompatibility]
    [Lorsalia.Utilities.Generic.CppJsonQt]
    public abstract class LogMessageUpdate : CcLoggingBase
    {
        public LogMessageUpdate()
        {
        }

        public LogMessageUpdate(string logMessageId)
            : base(logMessageId)
        {
        }
    }
}
