using System;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Same pattern as the error descriptors: the key string repeats
    /// "CloudConnectUtilitiesException." plus the field name, and the generic arguments type the
    /// values passed in.
    /// </summary>
    [LogMessageDescriptors()]
    public static class CloudConnectUtilitiesException
    {
        public static LogMessageDescriptorNoArgs NHibernateDataEnumeratorMustReceiveAnEntityTypeOrAQuery = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesException.NHibernateDataEnumeratorMustReceiveAnEntityTypeOrAQuery");
        public static LogMessageDescriptorNoArgs ErrorWhileConstructingAnEnumerator = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesException.ErrorWhileConstructingAnEnumerator");
        public static LogMessageDescriptorNoArgs MirrorServiceExecuteBulkSafeCantExecuteBulkStore = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesException.MirrorServiceExecuteBulkSafeCantExecuteBulkStore");
        public static LogMessageDescriptorNoArgs UnknownUser = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesException.UnknownUser");
        /// <summary>
        /// The argument is typed as object, so a value of any type can be passed in, whatever type
        /// was found.
        /// </summary>
        public static LogMessageDescriptor<object> UnknownSpaceIdDataType = new LogMessageDescriptor<object>("CloudConnectUtilitiesException.UnknownSpaceIdDataType");
        public static LogMessageDescriptor<object> UnknownRoutingIdDataType = new LogMessageDescriptor<object>("CloudConnectUtilitiesException.UnknownRoutingIdDataType");
        public static LogMessageDescriptor<object> UnknownSpaceVersionDataType = new LogMessageDescriptor<object>("CloudConnectUtilitiesException.UnknownSpaceVersionDataType");
        public static LogMessageDescriptor<object> UnknownSpaceRoutingDataType = new LogMessageDescriptor<object>("CloudConnectUtilitiesException.UnknownSpaceRoutingDataType");
        public static LogMessageDescriptorNoArgs XAPDoesNotAppearToBeInstalled = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesException.XAPDoesNotAppearToBeInstalled");
        /// <summary>
        /// Takes two strings, in the order given by the type arguments. Swapping them at a call
        /// site still compiles.
        /// </summary>
        public static LogMessageDescriptor<System.String, System.String> ProgramWasCompiledWithXAPAndYetXAPVersionsIsareInstalled = new LogMessageDescriptor<System.String, System.String>("CloudConnectUtilitiesException.ProgramWasCompiledWithXAPAndYetXAPVersionsIsareInstalled");
        public static LogMessageDescriptor<System.String> CannotFind = new LogMessageDescriptor<System.String>("CloudConnectUtilitiesException.CannotFind");
        public static LogMessageDescriptorNoArgs XAPWasNotProperlyInitialized = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesException.XAPWasNotProperlyInitialized");
        public static LogMessageDescriptorNoArgs BackupsMustBeGreaterThan0 = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesException.BackupsMustBeGreaterThan0");
        /// <summary>
        /// This descriptor is separate from BackupsMustBeGreaterThan0. Both can exist because the
        /// required minimum differs when the mirror is in use.
        /// </summary>
        public static LogMessageDescriptorNoArgs BackupsMustBeGreaterThan1WhenTheMirrorIsUsed = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesException.BackupsMustBeGreaterThan1WhenTheMirrorIsUsed");
        public static LogMessageDescriptorNoArgs InstPerMachineMustGreaterThan0 = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesException.InstPerMachineMustGreaterThan0");
        public static LogMessageDescriptorNoArgs PartitionsMustBeGreaterThan1 = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesException.PartitionsMustBeGreaterThan1");
        public static LogMessageDescriptorNoArgs GscPerMachineMustBeGreaterThan1 = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesException.GscPerMachineMustBeGreaterThan1");
        public static LogMessageDescriptorNoArgs NoGridMachinesFound = new LogMessageDescriptorNoArgs("CloudConnectUtilitiesException.NoGridMachinesFound");
        /// <summary>
        /// Takes two ints. Because both have the same type, passing them in the wrong order is not
        /// caught by the compiler.
        /// </summary>
        public static LogMessageDescriptor<int, int> GridWouldHaveContainersButAreRequiredForStartup = new LogMessageDescriptor<int, int>("CloudConnectUtilitiesException.GridWouldHaveContainersButAreRequiredForStartup");
        /// <summary>
        /// Takes one int.
        /// </summary>
        public static LogMessageDescriptor<int> MachinesAreRequired = new LogMessageDescriptor<int>("CloudConnectUtilitiesException.MachinesAreRequired");
    }
}
