/*
 * Carries the outcome of an authentication attempt. The outcome has a status with optional error
 * details, the authentication info, the user name as first given, and whether the password was
 * changed. The error constructor fills in the nested state so that callers get a ready error
 * result from a single call.
 */
using System;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
  /// <summary>
  /// Status plus error and step details; MinimumPasswordLength and MultiStepId are plain data slots
  /// that nothing here sets.
  /// </summary>
  [Serializable]
  [RequiresBackwardCompatibility]
  public class AuthenticationOperationState
  {
    public AuthenticationStatus Status { get; set; }
    public AuthenticationErrorId ErrorId { get; set; }
    public String ErrorText { get; set; }
    public Exception Exception { get; set; }
    public String LayerName { get; set; }
    public String StepName { get; set; }
    public Int32 MinimumPasswordLength { get; set; }
    public string MultiStepId { get; set; }
  }

  [Serializable]
  [RequiresBackwardCompatibility]
  public class AuthenticationOperationResult
  {
    public String OriginalUserName { get; set; }
    public AuthenticationOperationState State { get; set; }
    public AuthenticationInfo Info { get; set; }
    public Boolean PasswordWasChanged { get; set; }
    #region Construction

    /// <summary>
    /// State stays null with this constructor, so readers of State.Status must handle null.
    /// </summary>
    public AuthenticationOperationResult () {}
    /// <summary>
    /// Only Status is set; the error fields keep their defaults.
    /// </summary>
    public AuthenticationOperationResult(AuthenticationStatus status)
    {
      State = new AuthenticationOperationState ();
      State.Status = status;
    }
    public AuthenticationOperationResult(
      AuthenticationErrorId errorId, 
      String internalErrorText, 
      String userName,
      Exception ex)
    {
      OriginalUserName = userName;
      State = new AuthenticationOperationState();
      State.Status = AuthenticationStatus.Error;
      State.ErrorId = errorId;
      // A null error text falls back to the enum member's name, so ErrorText is never null here
      // when errorId has a defined name.
      State.ErrorText = (internalErrorText == null) ? errorId.ToString() : internalErrorText;
      State.Exception = ex;
    }

    #endregion Construction

    /// <summary>
    /// AuthenticationOperationState has no ToString override, so State prints as its type name, and
    /// a null State or Info prints as empty.
    /// </summary>
    public override string ToString()
    {
      return String.Format(
                 "<AuthenticationOperationResult " +
                 "OriginalUserName='{0}', State='{1}', Info='{2}'" +
                 ">",
                 OriginalUserName, State, Info);
    }
  }
}
