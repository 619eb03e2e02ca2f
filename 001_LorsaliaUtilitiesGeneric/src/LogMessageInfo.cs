using System;
using Lorsalia.Utilities;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Specifies how to interpret the data in <see cref="LogMessageInfo"/>.
    /// </summary>
    public enum LogMessageInfoType
    {
        /// <summary>
        /// Use the <see cref="LogMessageInfo.DescriptorName"/> and <see cref="LogMessageInfo.Parameters"/> as input to the the message description system
        /// </summary>
        MessageDescriptorName,

        /// <summary>
        /// Same as <see cref="MessageDescriptorName"/> except simply format into a string (i.e.: don't log the message)
        /// </summary>
        Formatting
    };

    /// <summary>
    /// Serialized data of older versions must still load, so renaming or removing these properties
    /// can break stored messages.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class LogMessageInfo
    {
        /// <summary>
        /// The type of message
        /// </summary>
        public LogMessageDescriptorType Purpose { get; internal set; }

        /// <summary>
        /// A serialized ScriptArguments object, that is used with the <see cref="DescriptorName"/>
        /// </summary>
        public string Parameters { get; internal set; }

        /// <summary>
        /// The message descriptor name (used with the message description system)
        /// </summary>
        public string DescriptorName { get; internal set; }

        public override string ToString()
        {
            // Shows all three fields for diagnostics; null strings print as empty between the
            // quotes.
            return string.Format("<LogMessageInfo '{0}', '{1}', '{2}'>", DescriptorName, Parameters, Purpose);
        }
    }
}
