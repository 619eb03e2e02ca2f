namespace Lorsalia.Utilities.Generic
{
  /// <summary>
  /// Exceptions thrown by the run-time client-server interface, if an error occurs.  
  /// </summary>
  /// <remarks>
  /// <para>
  /// Where possible, detection of an exception during runtime execution should
  /// imply an error in compiled code.
  /// If detection of errors at runtime is possible, it would probably be better 
  /// to log a RuntimeClientServerInterfaceError than a RuntimeClientServerInterfaceException.  
  /// </para>
  /// </remarks>
  [LogMessageDescriptors]
  public static class RuntimeClientServerInterfaceException
  {
    /// <summary>
    /// The key must match the field name, as in the other descriptor classes.
    /// </summary>
    public static LogMessageDescriptor<string, string> BindingGroupIdIsNotBoundToThisResourceGroupId = new LogMessageDescriptor<string, string>(
                            "RuntimeClientServerInterfaceException.BindingGroupIdIsNotBoundToThisResourceGroupId");

    /// <summary>
    /// This message takes three string arguments.
    /// </summary>
    public static LogMessageDescriptor<string, string, string> ForLoggingSyntaxIsModulelevelmodulelevelMustHaveAModuleNamed =
                                      new LogMessageDescriptor<string, string, string>(
                                "RuntimeClientServerInterfaceException.ForLoggingSyntaxIsModulelevelmodulelevelMustHaveAModuleNamed");
  }
}
