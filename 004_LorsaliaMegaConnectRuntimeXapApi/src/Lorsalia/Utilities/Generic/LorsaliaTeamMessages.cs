/*
 * Declares the log message descriptors for service, client and team lifecycle events. Each one is
 * a public static field whose key is "LorsaliaTeamMessages." followed by the field name.
 * Descriptors with no arguments mark plain events, and the string-typed ones take one string
 * argument when logged.
 */
using Lorsalia.Utilities.Generic;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// The LogMessageDescriptors attribute marks this class as a holder of descriptor fields.
    /// </summary>
    [LogMessageDescriptors]
    public static class LorsaliaTeamMessages
    {
      /// <summary>
      /// Service-level events: prerequisite failure, start and stop take no argument, and the two
      /// error messages take one string.
      /// </summary>
      public static LogMessageDescriptorNoArgs HostDoesntMeetPrerequesites = new LogMessageDescriptorNoArgs("LorsaliaTeamMessages.HostDoesntMeetPrerequesites");
      public static LogMessageDescriptorNoArgs ServiceStart = new LogMessageDescriptorNoArgs("LorsaliaTeamMessages.ServiceStart");
      public static LogMessageDescriptorNoArgs ServiceStop = new LogMessageDescriptorNoArgs("LorsaliaTeamMessages.ServiceStop");
      public static LogMessageDescriptor<string> ServiceError = new LogMessageDescriptor<string>("LorsaliaTeamMessages.ServiceError");
      public static LogMessageDescriptor<string> TerminalServicesError = new LogMessageDescriptor<string>("LorsaliaTeamMessages.TerminalServicesError");

      /// <summary>
      /// Client events, each taking one string argument.
      /// </summary>
      public static LogMessageDescriptor<string> ClientRegister = new LogMessageDescriptor<string>("LorsaliaTeamMessages.ClientRegister");
      public static LogMessageDescriptor<string> ClientUnregister = new LogMessageDescriptor<string>("LorsaliaTeamMessages.ClientUnregister");
      public static LogMessageDescriptor<string> ClientStateChange = new LogMessageDescriptor<string>("LorsaliaTeamMessages.ClientStateChange");
      public static LogMessageDescriptor<string> ClientError = new LogMessageDescriptor<string>("LorsaliaTeamMessages.ClientError");

      /// <summary>
      /// Team start and error take a string, while end and the operational state changes take none.
      /// </summary>
      public static LogMessageDescriptor<string> TeamStart = new LogMessageDescriptor<string>("LorsaliaTeamMessages.TeamStart");
      public static LogMessageDescriptorNoArgs TeamEnd = new LogMessageDescriptorNoArgs("LorsaliaTeamMessages.TeamEnd");
      public static LogMessageDescriptor<string> TeamError = new LogMessageDescriptor<string>("LorsaliaTeamMessages.TeamError");
      public static LogMessageDescriptorNoArgs TeamOperational = new LogMessageDescriptorNoArgs("LorsaliaTeamMessages.TeamOperational");
      public static LogMessageDescriptorNoArgs TeamNonOperational = new LogMessageDescriptorNoArgs("LorsaliaTeamMessages.TeamNonOperational");

      /// <summary>
      /// The team clean events take no arguments.
      /// </summary>
      public static LogMessageDescriptorNoArgs TeamCleanStart = new LogMessageDescriptorNoArgs("LorsaliaTeamMessages.TeamCleanStart");
      public static LogMessageDescriptorNoArgs TeamCleanEnd = new LogMessageDescriptorNoArgs("LorsaliaTeamMessages.TeamCleanEnd");
      public static LogMessageDescriptorNoArgs TeamCleanError = new LogMessageDescriptorNoArgs("LorsaliaTeamMessages.TeamCleanError");
    }
}
