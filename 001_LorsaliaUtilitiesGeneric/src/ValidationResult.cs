using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorsalia.Utilities.Generic
{
  /// <summary>
  /// Encapsulates messages (warnings, errors or informational messages) generated as part of an Validate operation
  /// </summary>
  [Serializable]
  [RequiresBackwardCompatibility]
  public class ValidationResult
  {
    /// <summary>
    /// This method will copy all errors in this instance into a new ValidationResult object. The new object will have
    /// no warnings or informational messages. This methods is used by callers (e.g. Vista) that are designed to show
    /// a simple success/failure indication to the operator.
    /// </summary>
    public ValidationResult CopyErrorsOnly()
    {
      // The new list holds the same ProblemMessage instances, not copies. SetAllSourceIdsToNull on
      // either result therefore affects both.
      return new ValidationResult {Messages = this.Messages.Where(m => m.ProblemMessageErrorType == ProblemMessageErrorType.Error).ToList()};
    }

    /// <summary>
    /// A read only property that reveals whether no messages of any type are stored in this instance.
    /// </summary>
    public bool HasNoErrorsWarningsInfo
    {
      // Counts every severity, so a result holding only informational messages returns false here
      // while HasErrors is also false.
      get { return Messages.Count == 0; }
    }

    /// <summary>
    /// A read only property that reveals whether no messages of any type are stored in this instance.
    /// </summary>
    [Obsolete]
    public bool Ok { get {return this.HasNoErrorsWarningsInfo;} }

    /// <summary>
    /// Returns true if there are any warnings in this instance
    /// </summary>
    public bool HasWarnings
    {
      get { return Messages.Any(m => m.ProblemMessageErrorType == ProblemMessageErrorType.Warning); }
    }

    /// <summary>
    /// Returns true if there are any errors in this instance
    /// </summary>
    public bool HasErrors
    {
      get { return Messages.Any(m => m.ProblemMessageErrorType == ProblemMessageErrorType.Error); }
    }

    /// <summary>
    /// Returns true if there are any errors or warnings in this instance
    /// </summary>
    public bool HasErrorsOrWarning
    {
      // Informational messages are ignored. A result with only info messages gives false here.
      get { return Messages.Any(m => m.ProblemMessageErrorType == ProblemMessageErrorType.Error ||
      m.ProblemMessageErrorType == ProblemMessageErrorType.Warning); }
    }

    /// <summary>
    /// Returns the number of errors in this instance (info and warning messages are not counted).
    /// </summary>
    public int ErrorCount
    {
      // An empty list gives 0.
      get { return Messages.Count(m => m.ProblemMessageErrorType == ProblemMessageErrorType.Error); }
    }

    /// <summary>
    /// Access to the list of messages (can be none) in this instance.
    /// </summary>
    public List<ProblemMessage> Messages { get; private set; }

    /// <summary>
    /// Default constructor, there is no need to create instances of this class manually. Validate methods will do it for you.
    /// </summary>
    public ValidationResult()
    {
      Messages = new List<ProblemMessage>();
    }

    public override string ToString()
    {
      return String.Format("<ValidationResult Count={0}, {1}>", Messages.Count, StringUtilities.ConcatenateToString(Messages, "\n", int.MaxValue));   
    }

    /// <summary>
    /// The messages may be shared with results produced by CopyErrorsOnly, which see the same
    /// change.
    /// </summary>
    public void SetAllSourceIdsToNull()
    {
      foreach (ProblemMessage pm in Messages)
      {
        pm.SetSourceIdToNull();
      }
    }
  }
}
