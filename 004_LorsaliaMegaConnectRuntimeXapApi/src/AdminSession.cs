/*
 * Holds one administrator session as a space object, keyed and partitioned by its session id. It
 * carries the session's authentication, roles, login role, language and time zone. The tenant id
 * and name are not stored. They are read through from the authentication info and come back null
 * while that info is unset. HasRole tests role flags, and ToString formats the fields for logs.
 */
using System;
using Lorsalia.Utilities;
using Lorsalia.Utilities.Generic;
using GigaSpaces.Core;
using GigaSpaces.Core.Metadata;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
  [Serializable]
  [SpaceClass]
  [RequiresBackwardCompatibility]
  public class AdminSession
  {
    /// <summary>
    /// The same id is both the routing key and the space ID and is not generated, so the caller
    /// must assign it before writing the object to the space.
    /// </summary>
    [SpaceRouting]
    [SpaceID(AutoGenerate = false)]
    public string AdminSessionId { get; set; }

    /// <summary>
    /// The space reads this persistence flag property, and here it is always false.
    /// </summary>
    [SpacePersist]
    public bool PersistNever { get { return false; } }

    public AuthenticationInfo Authentication { get; set; }
    // Only used in newly updated components aware of realm
    public String TenantId { get { return Authentication == null ? null : Authentication.TenantId; } }
    // Only used in newly updated components aware of realm
    public String TenantName { get { return Authentication == null ? null : Authentication.TenantName; } }
    public SystemRoles? Roles { get; set; }
    public string LoginRoleInfoId { get; set; }
    public string LanguageId { get; set; }
    public string TimeZone { get; set; }

    //Methods
    public bool HasRole(SystemRoles role)
    {
      // Roles must be set first, because reading Value on a null nullable throws
      // InvalidOperationException. HasFlag is true only when every bit of role is present in
      // Roles.
      return Roles.Value.HasFlag(role);
    }
    public override string ToString()
    {
      // string.Format renders null arguments as empty text, so an unauthenticated session shows
      // TenantId='' and TenantName=''.
      return string.Format("<AdminSession " + 
                              "AdminSessionId='{0}', " +
                              "TenantId='{1}', " +
                              "TenantName='{2}', " +
                              "Roles='{3}', " +
                              "LanguageId='{4}', " +
                              "Authentication='{5}', " +

                              "LoginRoleInfoId='{6}'" +
                              ">",
                              AdminSessionId, 
                              TenantId,
                              TenantName,
                              Roles,
                              LanguageId,
                              Authentication,

                              LoginRoleInfoId);
    }

  }
}
