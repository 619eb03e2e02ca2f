/*
 * Defines four fixed combinations of SystemRoles flags: read-only, full read-write, and each of
 * those without the sysadmin tenant-management roles. Because they are const, each OR is evaluated
 * at compile time and copied into every caller that uses it, so a change here affects a caller
 * only after that caller is recompiled.
 */
namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    public class CompositeRoles
    {
        /// <summary>
        /// Combines BuiltIn, every read-only (Ro) role on both the sysadmin side and the tenant
        /// side, and the roles that have no Ro or Rw variant: Diagnostics, Dashboard and Reports.
        /// </summary>
        public const SystemRoles AllRo = SystemRoles.BuiltIn
                        | SystemRoles.SysadminSystemConfigurationRo
                        | SystemRoles.SysadminComponentConfigurationRo
                        | SystemRoles.SysadminGridConfigurationRo
                        | SystemRoles.SysadminTenantManagementRo
                        | SystemRoles.SysadminDiagnostics

                        | SystemRoles.TenantDashboard
                        | SystemRoles.TenantReports
                        | SystemRoles.TenantResourcePublishingRo
                        | SystemRoles.TenantEndUserConfigurationRo
                        | SystemRoles.TenantRemoteHostManagementRo
                        | SystemRoles.TenantTenantConfigurationRo;

        /// <summary>
        /// Equals AllRo plus the read-write (Rw) partner of every Ro role, so every Ro flag here
        /// comes with its matching Rw flag.
        /// </summary>
        public const SystemRoles AllRw = SystemRoles.BuiltIn
                        | SystemRoles.SysadminSystemConfigurationRo
                        | SystemRoles.SysadminSystemConfigurationRw
                        | SystemRoles.SysadminComponentConfigurationRo
                        | SystemRoles.SysadminComponentConfigurationRw
                        | SystemRoles.SysadminGridConfigurationRo
                        | SystemRoles.SysadminGridConfigurationRw
                        | SystemRoles.SysadminTenantManagementRo
                        | SystemRoles.SysadminTenantManagementRw
                        | SystemRoles.SysadminDiagnostics

                        | SystemRoles.TenantDashboard
                        | SystemRoles.TenantReports
                        | SystemRoles.TenantResourcePublishingRo
                        | SystemRoles.TenantResourcePublishingRw
                        | SystemRoles.TenantEndUserConfigurationRo
                        | SystemRoles.TenantEndUserConfigurationRw
                        | SystemRoles.TenantRemoteHostManagementRo
                        | SystemRoles.TenantRemoteHostManagementRw
                        | SystemRoles.TenantTenantConfigurationRo
                        | SystemRoles.TenantTenantConfigurationRw;

        /// <summary>
        /// Equals AllRw minus both SysadminTenantManagementRo and SysadminTenantManagementRw. The
        /// tenant-side TenantConfiguration roles remain in the set.
        /// </summary>
        public const SystemRoles AllButTenantManagementRw = SystemRoles.BuiltIn
                        | SystemRoles.SysadminSystemConfigurationRo
                        | SystemRoles.SysadminSystemConfigurationRw
                        | SystemRoles.SysadminComponentConfigurationRo
                        | SystemRoles.SysadminComponentConfigurationRw
                        | SystemRoles.SysadminGridConfigurationRo
                        | SystemRoles.SysadminGridConfigurationRw
                        | SystemRoles.SysadminDiagnostics

                        | SystemRoles.TenantDashboard
                        | SystemRoles.TenantReports
                        | SystemRoles.TenantResourcePublishingRo
                        | SystemRoles.TenantResourcePublishingRw
                        | SystemRoles.TenantEndUserConfigurationRo
                        | SystemRoles.TenantEndUserConfigurationRw
                        | SystemRoles.TenantRemoteHostManagementRo
                        | SystemRoles.TenantRemoteHostManagementRw
                        | SystemRoles.TenantTenantConfigurationRo
                        | SystemRoles.TenantTenantConfigurationRw;

        /// <summary>
        /// Equals AllRo minus SysadminTenantManagementRo; any new role flag has to be added to the
        /// matching combinations by hand.
        /// </summary>
        public const SystemRoles AllButTenantManagementRo = SystemRoles.BuiltIn
                        | SystemRoles.SysadminSystemConfigurationRo
                        | SystemRoles.SysadminComponentConfigurationRo
                        | SystemRoles.SysadminGridConfigurationRo
                        | SystemRoles.SysadminDiagnostics

                        | SystemRoles.TenantDashboard
                        | SystemRoles.TenantReports
                        | SystemRoles.TenantResourcePublishingRo
                        | SystemRoles.TenantEndUserConfigurationRo
                        | SystemRoles.TenantRemoteHostManagementRo
                        | SystemRoles.TenantTenantConfigurationRo;
    }
}
