/*
 * Lists the error descriptors of the client-server interface as public static fields. Each field's
 * key is the class name, a dot and the field name, so renaming a field means changing its key
 * string to match. The generic type arguments fix how many values and of what type each message
 * takes, from none up to two strings.
 */
namespace Lorsalia.Utilities.Generic
{
  /// <summary>
  /// Errors that the run-time client-server interface may log 
  /// during successful execution because of system configuration, resource 
  /// availability, or faulty user input.  In most cases, the appropriate
  /// action is to log the error and respond to the user.
  /// </summary>
  [LogMessageDescriptors]
  public static class RuntimeClientServerInterfaceError
  {
    /// <summary>
    /// This and the next five descriptors take no arguments and cover session, expression, suffix,
    /// user-name and custom rule checks.
    /// </summary>
    public static LogMessageDescriptorNoArgs SystemAdminMemberWasntAssigned = new LogMessageDescriptorNoArgs(
                                    "RuntimeClientServerInterfaceError.SystemAdminMemberWasntAssigned");

    public static LogMessageDescriptorNoArgs ExpressionDidNotReturnABoolean = new LogMessageDescriptorNoArgs(
                                      "RuntimeClientServerInterfaceError.ExpressionDidNotReturnABoolean");

    public static LogMessageDescriptorNoArgs InvalidDefaultSuffix = new LogMessageDescriptorNoArgs(
                                  "RuntimeClientServerInterfaceError.InvalidDefaultSuffix");

    public static LogMessageDescriptorNoArgs UserNameMustContainDomain = new LogMessageDescriptorNoArgs(
                                      "RuntimeClientServerInterfaceError.UserNameMustContainDomain");

    public static LogMessageDescriptorNoArgs CustomActiveDirectoryRuleMustNotHaveAValue = new LogMessageDescriptorNoArgs(
      "RuntimeClientServerInterfaceError.CustomActiveDirectoryRuleMustNotHaveAValue");

    public static LogMessageDescriptorNoArgs CustomActiveDirectoryRuleMustHaveAValue = new LogMessageDescriptorNoArgs(
      "RuntimeClientServerInterfaceError.CustomActiveDirectoryRuleMustHaveAValue");

    /// <summary>
    /// Takes one object argument, so any value can be passed for the group type.
    /// </summary>
    public static LogMessageDescriptor<object> WeShouldHaveAReasonableValueForBindingGroupType =  new LogMessageDescriptor<object>(
      "RuntimeClientServerInterfaceError.WeShouldHaveAReasonableValueForBindingGroupType"); 

    /// <summary>
    /// Takes the unsupported mode as a single object argument.
    /// </summary>
    public static LogMessageDescriptor<object> UnsupportedShareMode = new LogMessageDescriptor<object>(
      "RuntimeClientServerInterfaceError.UnsupportedShareMode");

    /// <summary>
    /// Takes two strings for the two property sets involved.
    /// </summary>
    public static LogMessageDescriptor<string, string> MustInheritFromPropertySetOfSameType =  new LogMessageDescriptor<string, string>(
                                    "RuntimeClientServerInterfaceError.MustInheritFromPropertySetOfSameType");


    /// <summary>
    /// Takes a single string argument.
    /// </summary>
    public static LogMessageDescriptor<string> SpacePropertySetOfTypeNotProperlyInitialized =
                                    new LogMessageDescriptor<string>(
                                      "RuntimeClientServerInterfaceError.SpacePropertySetOfTypeNotProperlyInitialized");

    /// <summary>
    /// The three root checks take no arguments, one each for app display, tenant and RADIUS
    /// configuration properties.
    /// </summary>
    public static LogMessageDescriptorNoArgs RootMustBeTrueForAppDisplayProperties = new LogMessageDescriptorNoArgs(
                                  "RuntimeClientServerInterfaceError.RootMustBeTrueForAppDisplayProperties");

    public static LogMessageDescriptorNoArgs RootMustBeTrueForTenantProperties = new LogMessageDescriptorNoArgs(
                                  "RuntimeClientServerInterfaceError.RootMustBeTrueForTenantProperties");

    public static LogMessageDescriptorNoArgs RootOfInheritanceTreeMustBeTrueForRadiusConfigurationProperties =
                                    new LogMessageDescriptorNoArgs(
                                      "RuntimeClientServerInterfaceError.RootOfInheritanceTreeMustBeTrueForRadiusConfigurationProperties");

    /// <summary>
    /// Domain contact and user-form failures each take two string arguments.
    /// </summary>
    public static LogMessageDescriptor<string, string> UnableToContactDomain = new LogMessageDescriptor<string, string>(
                                "RuntimeClientServerInterfaceError.UnableToContactDomain");

    public static LogMessageDescriptor<string, string> UserMustBeInUPNForm = new LogMessageDescriptor<string, string>(
                                "RuntimeClientServerInterfaceError.UserMustBeInUPNForm");

    /// <summary>
    /// The lookup failures for a user or group also take two strings.
    /// </summary>
    public static LogMessageDescriptor<string, string> CannotFindUserInDomain = new LogMessageDescriptor<string, string>(
                                "RuntimeClientServerInterfaceError.CannotFindUserInDomain");

    public static LogMessageDescriptor<string, string> CannotFindGroupIn = new LogMessageDescriptor<string, string>(
                                "RuntimeClientServerInterfaceError.CannotFindGroupIn");

    /// <summary>
    /// The search syntax error takes no arguments.
    /// </summary>
    public static LogMessageDescriptorNoArgs UserSearchSyntaxError = new LogMessageDescriptorNoArgs(
                                    "RuntimeClientServerInterfaceError.UserSearchSyntaxError");
  }
}
