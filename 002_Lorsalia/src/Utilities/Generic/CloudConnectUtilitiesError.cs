using System;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Each descriptor's key is the class name, a dot, and the field name. Renaming a field without
    /// changing its string puts the two out of step. The generic arguments give the types of the
    /// values the message takes.
    /// </summary>
    [LogMessageDescriptors()]
    public static class CloudConnectUtilitiesError
    {
        public static LogMessageDescriptorNoArgs SiteInfoIsNull = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesError.SiteInfoIsNull");
        public static LogMessageDescriptorNoArgs ExpirationDateMustBeInTheFuture = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesError.ExpirationDateMustBeInTheFuture");
        public static LogMessageDescriptorNoArgs MaintenanceDateMustBeInTheFuture = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesError.MaintenanceDateMustBeInTheFuture");
        public static LogMessageDescriptorNoArgs ActiveDirectoryNameMustBeGiven = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesError.ActiveDirectoryNameMustBeGiven");
        public static LogMessageDescriptorNoArgs GridNameMustBeGiven = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesError.GridNameMustBeGiven");
        /// <summary>
        /// Takes one string value.
        /// </summary>
        public static LogMessageDescriptor<System.String> NoEntryFor = new LogMessageDescriptor<System.String>("CloudConnectUtilitiesError.NoEntryFor");
        public static LogMessageDescriptor<System.String> ThereIsAlreadyAChangeHandlerFor = new LogMessageDescriptor<System.String>("CloudConnectUtilitiesError.ThereIsAlreadyAChangeHandlerFor");
        public static LogMessageDescriptorNoArgs EmptyProjectionList = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesError.EmptyProjectionList");
        /// <summary>
        /// Takes two string values.
        /// </summary>
        public static LogMessageDescriptor<System.String, System.String> CannotIdentifyPropertyFor = new LogMessageDescriptor<System.String, System.String>("CloudConnectUtilitiesError.CannotIdentifyPropertyFor");
        public static LogMessageDescriptorNoArgs NumberOfSessionMustBeGreaterThan0 = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesError.NumberOfSessionMustBeGreaterThan0");
        public static LogMessageDescriptorNoArgs TooManyRowsReturnedByAQuery = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesError.TooManyRowsReturnedByAQuery");
    }
}
