using System;

namespace Lorsalia.Utilities.Generic
{
  /// <summary>
  /// Encapsulates an error, warning or informational message as well an information about the source/context of this message.
  /// </summary>
  [Serializable] 
  [RequiresBackwardCompatibility]
  public class ProblemMessage
  {
    /// <summary>
    /// The message in translation agnostic form (a message id and a list of arguments, if any)
    /// </summary>
    public TranslatableMessage TranslatableMessage { get; private set; }

    /// <summary>
    /// ValidationResult filters and counts messages by this value, such as Error and Warning.
    /// </summary>
    public ProblemMessageErrorType ProblemMessageErrorType { get; private set; }

    /// <summary>
    /// Used to represent the split schema property set key name, may be null. 
    /// </summary>
    /// <remarks>
    /// A hack for v10 to enable a client to query the GUI about a specific SS property (as part of the Recommendations functionality)
    /// It is far from ideal, but it works. The problem is that we don't have a generic data structure to represent
    /// a recommended SS property. SS property ids are usually prefixed by the SS property set prefix. When SS is split, the prefix is Remote_
    /// This property stores the name without the Remote_ prefix.
    /// </remarks>
    public string PropertySetKeyName { get; set; }

    /// <summary>
    /// All constituent pieces are stored separately not to make sure the ProblemMessage object doesn't maintain any
    /// references to objects that are no longer needed. Constructing DataUnitSurrogates can be time-intensive. 
    /// DataUnit (or a similar concept) will be added in the future
    /// Source type of the object associated with this problem. This typically the caller type not necessarily the (structrural)
    /// type in which the problem occured
    /// </summary>
    public string SourceType { get; private set; }

    /// <summary>
    /// All constituent pieces are stored separately not to make sure the ProblemMessage object doesn't maintain any
    /// references to objects that are no longer needed. Constructing DataUnitSurrogates can be time-intensive. 
    /// DataUnit (or a similar concept) will be added in the future
    /// The guid id of the object associated with this problem. This typically the caller "id" not necessarily the id of the
    /// structrural object in which the problem occured
    /// This may be null if the problem occurs in a static (i.e. class-level) context. E.g. an IDataTransform is configured
    /// with a transform name that doesn't exist
    /// </summary>
    public string SourceId { get; private set; }

    /// <summary>
    /// All constituent pieces are stored separately not to make sure the ProblemMessage object doesn't maintain any
    /// references to objects that are no longer needed. Constructing DataUnitSurrogates can be time-intensive. 
    /// DataUnit (or a similar concept) will be added in the future
    /// Source subtype of the object associated with this problem.
    /// </summary>
    public string SourceSubType { get; private set; }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="translatableMessage">Translation agnostic error/warning/info message.</param>
    /// <param name="problemMessageErrorType"></param>
    /// <param name="propertySetKeyName">Only used by v10, typically null. Query the DataStore for SS properties that should
    /// be enabled.</param>
    /// <param name="sourceInfo">Type, Id and an optional subtype (typically one of FourLetterConstants) of the object
    /// that caused the problem.</param>
    public ProblemMessage(TranslatableMessage translatableMessage, ProblemMessageErrorType problemMessageErrorType, string propertySetKeyName,
      SourceInfo sourceInfo)
    {
      TranslatableMessage = translatableMessage;
      ProblemMessageErrorType = problemMessageErrorType;
      PropertySetKeyName = propertySetKeyName;
      // A null sourceInfo leaves all three source fields null and does not throw.
      SourceType = sourceInfo?.SourceType;
      SourceId = sourceInfo?.SourceId;
      SourceSubType = sourceInfo?.SubTypeName;
    }

    public override string ToString()
    {
      // SourceSubType is not included in this text.
      return String.Format("<ProblemMessage {0}, {1}, {2}, {3}, {4}>", ProblemMessageErrorType, PropertySetKeyName,
        TranslatableMessage, SourceType, SourceId);
    }

    public string Report()
    {
      return String.Format("{0} {1} {2} {3} {4}", ProblemMessageErrorType, PropertySetKeyName, TranslatableMessage,
        SourceType, SourceId);
    }

    public override bool Equals(object obj)
    {
      // Compares every field, including SourceSubType. TranslatableMessage.Equals is called on the
      // other message, so that message's TranslatableMessage must not be null.
      return obj is ProblemMessage && ((ProblemMessage)obj).ProblemMessageErrorType == ProblemMessageErrorType &&
        ((ProblemMessage)obj).PropertySetKeyName == PropertySetKeyName &&
        ((ProblemMessage)obj).SourceType == SourceType && ((ProblemMessage)obj).SourceId == SourceId &&
        ((ProblemMessage)obj).SourceSubType == SourceSubType &&
        ((ProblemMessage)obj).TranslatableMessage.Equals(TranslatableMessage);
    }

    public override int GetHashCode()
    {
      // Null fields contribute 0. SourceSubType is left out, which stays consistent with Equals
      // because equal objects still hash alike.
      return (TranslatableMessage?.GetHashCode() ?? 0) ^ (PropertySetKeyName?.GetHashCode() ?? 0) ^ this.ProblemMessageErrorType.GetHashCode() ^
        (SourceType?.GetHashCode() ?? 0) ^ (SourceId?.GetHashCode() ?? 0);
    }

    /// <summary>
    /// This changes Equals and GetHashCode results, so a message must not be altered while it is
    /// held in a hash-based collection.
    /// </summary>
    internal void SetSourceIdToNull()
    {
      SourceId = null;
    }
  }
}
