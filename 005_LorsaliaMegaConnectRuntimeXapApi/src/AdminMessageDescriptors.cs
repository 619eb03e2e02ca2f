/*
 * Holds the admin descriptors as public static fields, each created once when the class is
 * initialized and identified by a key string of the form class name, dot, field name. The
 * attribute on the class marks it as a descriptor holder. The generic arguments give the types
 * each descriptor is declared with, while the NoArgs kind takes none. Most entries take one string
 * type argument, and a few take two.
 */
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [LogMessageDescriptorsAttribute]
    public static class AdminMessageDescriptors
    {
        /// <summary>
        /// The key string must match the class and field name exactly, since the pattern is written
        /// out literally in every initializer. Renaming a field without changing its string breaks
        /// that match.
        /// </summary>
        public static LogMessageDescriptor<string> AdminOperation = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.AdminOperation");

        public static LogMessageDescriptor<string> TenantAlreadyExists = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.TenantAlreadyExists");
        public static LogMessageDescriptor<string> TenantDoesNotExist = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.TenantDoesNotExist");
        public static LogMessageDescriptor<string> TenantParentIdCannotBeChanged = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.TenantParentIdCannotBeChanged");
        public static LogMessageDescriptor<string> TenantParentNameCannotBeChanged = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.TenantParentNameCannotBeChanged");
        public static LogMessageDescriptor<string> TenantPathCannotBeChanged = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.TenantPathCannotBeChanged");
        public static LogMessageDescriptor<string> TenantNameEmpty = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.TenantNameEmpty");
        public static LogMessageDescriptor<string> TenantNameInvalid = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.TenantNameInvalid");
        public static LogMessageDescriptor<string> TenantNameStartsWithWhiteSpace = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.TenantNameStartsWithWhiteSpace");
        public static LogMessageDescriptor<string> TenantPathNameEmpty = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.TenantPathNameEmpty");
        public static LogMessageDescriptor<string> TenantRootIdIncorrect = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.TenantRootIdIncorrect");
        public static LogMessageDescriptor<string> TenantParentIdNull = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.TenantParentIdNull");
        public static LogMessageDescriptor<string> TenantParentNameNull = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.TenantParentNameNull");
        public static LogMessageDescriptor<string> TenantParentNotFound = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.TenantParentNotFound");
        /// <summary>
        /// One of two entries in this class declared with two string type arguments, so any use of
        /// it is typed for two string values rather than one.
        /// </summary>
        public static LogMessageDescriptor<string, string> TenantPathNotFound = new LogMessageDescriptor<string, string>(@"AdminMessageDescriptors.TenantPathNotFound");
        public static LogMessageDescriptor<string> TenantNameNotUnique = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.TenantNameNotUnique");
        public static LogMessageDescriptor<string> TenantUrlNotUnique = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.TenantUrlNotUnique");
        public static LogMessageDescriptor<string> TenantActiveDirectoryNameEmpty = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.TenantActiveDirectoryNameEmpty");
        public static LogMessageDescriptor<string> TenantActiveDirectoryNameDuplicate = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.TenantActiveDirectoryNameDuplicate");
        /// <summary>
        /// Declared, like the path-not-found entry, with two string type arguments instead of one.
        /// </summary>
        public static LogMessageDescriptor<string, string> TenantRuleSyntaxError = new LogMessageDescriptor<string, string>(@"AdminMessageDescriptors.TenantRuleSyntaxError");
        public static LogMessageDescriptor<string> TenantRuleEmpty = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.TenantRuleEmpty");
        /// <summary>
        /// Like the entries for exceeding the tenant limit, the license restrictions and the root
        /// URL rename, this one is built as the NoArgs kind with no generic type argument.
        /// </summary>
        public static LogMessageDescriptorNoArgs TenantRootMustNotBeDeleted = new LogMessageDescriptorNoArgs(@"AdminMessageDescriptors.TenantRootMustNotBeDeleted");
        public static LogMessageDescriptorNoArgs ExceededMaxTenantsNum = new LogMessageDescriptorNoArgs(@"AdminMessageDescriptors.ExceededMaxTenantsNum");
        /// <summary>
        /// Keyed like the rest, with a single string as its generic type argument.
        /// </summary>
        public static LogMessageDescriptor<string> TenantHostRegexInvalid = new LogMessageDescriptor<string>(@"AdminMessageDescriptors.TenantHostRegexInvalid");
        public static LogMessageDescriptorNoArgs MyDesktopFeatureNotAvailableLicenseEditionRestriction = new LogMessageDescriptorNoArgs(@"AdminMessageDescriptors.MyDesktopFeatureNotAvailableLicenseEditionRestriction");
        public static LogMessageDescriptorNoArgs RootTenantUrlShouldNotBeRenamed = new LogMessageDescriptorNoArgs(@"AdminMessageDescriptors.RootTenantUrlShouldNotBeRenamed");

        /// <summary>
        /// Set apart from the block above but built the same way, as a NoArgs descriptor keyed by
        /// class and field name.
        /// </summary>
        public static LogMessageDescriptorNoArgs SsoLicenseEditionRestriction = new LogMessageDescriptorNoArgs(@"AdminMessageDescriptors.SsoLicenseEditionRestriction");
    }
}
