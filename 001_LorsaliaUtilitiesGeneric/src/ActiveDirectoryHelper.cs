using System;
using Lorsalia.Utilities.Generic;
using Lorsalia.Utilities.Interfaces;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Threading;
using System.Linq;
using System.IO;
using System.DirectoryServices;
using System.Security.Principal;
using System.DirectoryServices.ActiveDirectory;
using EsUtilities;
using Lorsalia.Security;
using static Lorsalia.Utilities.Generic.UtilityEvents;

namespace Lorsalia.Utilities.Generic
{
   // -------------------------------------------------------------------------
   //
   /// <summary >
   /// Helper for users and groups on a domain or on a machine.
   /// </summary>
   //
   // -------------------------------------------------------------------------
   public class ActiveDirectoryHelper : IDisposable
   {
      /// <summary>
      /// Taken from a freshly created DirectorySearcher, so it always equals the library's default
      /// filter. Callers can compare against it to tell whether a searcher has been given a filter.
      /// </summary>
      public static readonly string c_NoFilter = GetDirectorySearcherFilter();

      protected PrincipalContext m_PrincipalContext;
      static int s_HelperCount;
      int m_HelperNumber;

      public const string c_LocalAdministratorsGroupName = "Administrators";
      public const string c_LocalUsersGroupName = "Users";
      
      public const string c_objectClassPropertyName = "objectClass";
      public const string c_sAMAccountNamePropertyName = "sAMAccountName";
      public const string c_cnPropertyName = "cn";
      public const string c_CloseBracket = ")";

      protected bool m_Disposed = false;

      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// Does the user name represent a user that really exists?
      /// </summary>
      /// <param name="user">The user name, could be user@domain, domain\user, or just a user name, in which
      /// case domain is either the local machine or, if the machine is part of a domain, that domain.</param>
      /// <param name="domain">domain name part of the user, if specified separately, otherwise this is null or
      /// empty</param>
      /// <returns>Does the user name represent a user that exists?</returns>
      //
      // -------------------------------------------------------------------------
      public static bool VerifyUserExistence(string user, string domain = null)
      {
         // Every exception, including an unreachable directory, is reported as false. So false
         // does not tell "no such user" apart from "could not check".
         try
         {
            domain = domain ?? GetDomainName(user);
            using (PrincipalContext pc = FullDomainInfo.GetPrincipalContext(domain))
            using (ActiveDirectoryHelper adh = ActiveDirectorySet.GetHelper(pc))
            {
               return adh.LookupUser(user) != null;
            }
         }
         catch
         {
            return false;
         }
      }

      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// Returns the user principal name for the specified user, or null if no such user can be found.
      /// </summary>
      /// <param name="user">The user name, could be user@domain, domain\user, or just a user name, in which
      /// case domain is either the local machine or, if the machine is part of a domain, that domain.</param>
      /// <param name="domain">domain name part of the user, if specified separately, otherwise this is null or
      /// empty</param>
      /// <returns>Returns the user principal name for the specified user, or null if no such user can be
      /// found.</returns>
      //
      // -------------------------------------------------------------------------
      public static string GetUPN(string user, string domain = null)
      {
         // Any exception yields null, the same as a user that was not found.
         try
         {
            domain = domain ?? GetDomainName(user);
            using (PrincipalContext pc = FullDomainInfo.GetPrincipalContext(domain))
            using (ActiveDirectoryHelper adh = ActiveDirectorySet.GetHelper(pc))
            {
               UserPrincipal up = adh.LookupUser(user);
               if (up != null)
               {
                  return up.UserPrincipalName;
               }
               else
               {
                  return null;
               }
            }
         }
         catch
         {
            return null;
         }
      }

      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// Returns the name of the principal of the specified user, or null if no such user can be found.
      /// </summary>
      /// <param name="user">The user name</param>
      /// <param name="domain">domain name part of the user, if specified separately, otherwise null</param>
      //
      // -------------------------------------------------------------------------
      public static string GetUsernameFromUserPrincipal(string user, string domain = null)
      {
         try
         {
            domain = domain ?? GetDomainName(user);
            using (PrincipalContext pc = FullDomainInfo.GetPrincipalContext(domain))
            using (ActiveDirectoryHelper adh = ActiveDirectorySet.GetHelper(pc))
            {
               UserPrincipal up = adh.LookupUser(user);
               if (up != null)
               {
                  // This is the principal's Name property, not its sAMAccountName.
                  return up.Name;
               }
               else
               {
                  return null;
                  }
            }
         }
         catch
         {
            return null;
         }
      }


      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// Does the group name represent a group that really exists on the specified domain?
      /// </summary>
      /// <param name="groupName">The group name</param>
      /// <param name="domainName">The domain name</param>
      //
      // -------------------------------------------------------------------------
      public static bool VerifyGroupExistence(string groupName, string domainName)
      {
         try
         {
            using (PrincipalContext pc = FullDomainInfo.GetPrincipalContext(domainName))
            using (ActiveDirectoryHelper adh = ActiveDirectorySet.GetHelper(pc))
            {
               return adh.LookupGroup(groupName) != null;
            }
         }
         catch
         {
            return false;
         }
      }

      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// Does the user and password name represent a valid user and password combination?
      /// </summary>
      /// <param name="user">The user name, could be user@domain, domain\user, or just a user name, in which
      /// case domain is either the local machine or, if the machine is part of a domain, that domain.</param>
      /// <param name="password">the password</param>
      /// <param name="allowImplicitPrincipalName">Allow implicit user principal name</param>
      /// <returns>Does the user and password name represent a valid user and password combination?</returns>
      //
      // -------------------------------------------------------------------------
      public static Exception VerifyUserCredentialsEx(string user, string password,
         bool allowImplicitPrincipalName)
      {
         // The exception is returned rather than thrown, so that callers can inspect why the
         // credentials failed. A null return means success.
         try
         {
            using (PrincipalContext pc = FullDomainInfo.GetPrincipalContext(GetDomainName(user)))
            using (ActiveDirectoryHelper adh = ActiveDirectorySet.GetHelper(pc))
            {
               adh.AuthenticateUser(user, password, allowImplicitPrincipalName);
               return null;
            }
         }
         catch (Exception e)
         {
            return e;
         }
      }

      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// Does the user and password name represent a valid user and password combination?
      /// </summary>
      /// <param name="user">The user name, could be user@domain, domain\user, or just a user name, in which
      /// case domain is either the local machine or, if the machine is part of a domain, that domain.</param>
      /// <param name="password">the password</param>
      /// <param name="allowImplicitPrincipalName">Allow implicit user principal name</param>
      /// <returns>Does the user and password name represent a valid user and password combination?</returns>
      //
      // -------------------------------------------------------------------------
      public static bool VerifyUserCredentials(string user, string password, bool allowImplicitPrincipalName = false)
      {
         return VerifyUserCredentialsEx(user, password, allowImplicitPrincipalName) == null;
      }

      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// The principal context of this helper.
      /// </summary>
      //
      // -------------------------------------------------------------------------
      public PrincipalContext Context
      {
         get { return m_PrincipalContext; }
      }

      #region create

      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// The conatiner specified by the user.
      /// </summary>
      //
      // -------------------------------------------------------------------------
      public string Container { get; private set; }

      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// The domain or machine name specified by the user.
      /// </summary>
      //
      // -------------------------------------------------------------------------
      public string Name { get; private set; }

      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// Returns the user name without the domain or machine name anywhere in it.
      /// </summary>
      //
      // -------------------------------------------------------------------------
      public static string GetUserName(string domainQualifiedUserName)
      {
         DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrWhiteSpace(domainQualifiedUserName));

         int index = domainQualifiedUserName.IndexOf('\\');
         if(index > 0)
         {
            return domainQualifiedUserName.Substring(index + 1);
         }
         if ((index = domainQualifiedUserName.IndexOf('@')) >= 0)
         {
            return domainQualifiedUserName.Substring(0, index);
         }
         return domainQualifiedUserName;
      }

      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// Gets the domain name from the specified user name.
      /// </summary>
      //
      // -------------------------------------------------------------------------
      public static bool GetDomainName(string domainQualifiedUserName, out string netBiosDomainName, out string dnsDomainName)
      {
         DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrWhiteSpace(domainQualifiedUserName));

         netBiosDomainName = null;
         dnsDomainName = null;

         // Only one of the two outputs is set, depending on the separator. The domain part is
         // lower-cased but not trimmed. Returns false with both outputs null for a plain name.
         int index = domainQualifiedUserName.IndexOf('\\');
         if (index > 0)
         {
            netBiosDomainName = domainQualifiedUserName.Substring(0, index).ToLower();
         }
         else if ((index = domainQualifiedUserName.IndexOf('@')) >= 0)
         {
            dnsDomainName = domainQualifiedUserName.Substring(index + 1).ToLower();
         }
         else
         {
            return false;
         }
         return true;
      }

      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// Splits the specified domain qualified user name to the machine or domain it is on
      /// and the user name part.
      /// </summary>
      //
      // -------------------------------------------------------------------------
      public static ContextType SplitUserName(
         string userName,
         out string samAccountName,
         out string netBiosDomainOrMachineName,
         out string principalName,
         out string dnsDomainName)
      {
         userName = userName.Trim();
         DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrWhiteSpace(userName));

         samAccountName = null;
         netBiosDomainOrMachineName = null;
         principalName = null;
         dnsDomainName = null;
         ContextType ct;

         // The backslash form wins over '@', and it requires at least one character before the
         // backslash. Example: "CORP\bob" gives "corp" and "bob".
         int index = userName.IndexOf('\\');
         if (index > 0)
         {
            netBiosDomainOrMachineName = userName.Substring(0, index).ToLower();
            samAccountName = userName.Substring(index + 1);
            if (netBiosDomainOrMachineName == "")
            {
               netBiosDomainOrMachineName = Environment.MachineName.ToLower();
               ct = ContextType.Machine;
            }
            else
            {
               // Any name that cannot be resolved as a domain is treated as a machine. This
               // includes a domain whose controller cannot be reached at that moment.
               ct = (netBiosDomainOrMachineName == Environment.MachineName.ToLower() ||
                     IsMachine(netBiosDomainOrMachineName))
                     ? ContextType.Machine 
                     : ContextType.Domain;
            }
         }
         else if ((index = userName.IndexOf('@')) >= 0)
         {
            principalName = userName;
            dnsDomainName = userName.Substring(index + 1).ToLower();
            ct = ContextType.Domain;
         }
         else
         {
            // A plain name is always resolved on the local machine. Example: "bob" gives
            // samAccountName "bob", the lower-cased machine name, and a Machine context.
            samAccountName = userName;
            netBiosDomainOrMachineName = Environment.MachineName.ToLower();
            ct = ContextType.Machine;
         }
         return ct;
      }

      public static bool IsMachine(string name)
      {
         return !IsDomain(name);
      }

      public static bool IsDomain(string name)
      {
         try
         {
            // Only whether the lookup succeeds matters. The Domain object is disposed at once, and
            // any exception counts as "not a domain". This is a directory call and can be slow.
            DirectoryContext dc = new DirectoryContext(DirectoryContextType.Domain, name);
            using (Domain d = Domain.GetDomain(dc))
            {
            }
         }
         catch
         {
            return false;
         }
         return true;
      }

      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// Gets the domain name from the specified user name.
      /// </summary>
      //
      // -------------------------------------------------------------------------
      public static string GetDomainName(string domainQualifiedUserName)
      {
         DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrWhiteSpace(domainQualifiedUserName));

         int index = domainQualifiedUserName.IndexOf('\\');
         if (index > 0)
         {
            // Unlike the two-output overload, the result is trimmed as well as lower-cased.
            // Example: "CORP \bob" gives "corp".
            return domainQualifiedUserName.Substring(0, index).Trim().ToLower();
         }
         if ((index = domainQualifiedUserName.IndexOf('@')) >= 0)
         {
            return domainQualifiedUserName.Substring(index + 1).Trim().ToLower();
         }
         return null;
      }

      public string CanonicalName(UserPrincipal up)
      {
         // Apostrophes are dropped from the account name. The GUID suffix keeps names that
         // collapse to the same text distinct. Example: "o'neil" gives "oneil_" followed by the
         // GUID.
         return up.SamAccountName.Replace("'", "") + "_" + up.Guid.ToString();
      }

      // -------------------------------------------------------------------------
      /// <param name="name">The domain name or the machine name or null to use 
      /// the current domain</param>
      /// <param name="container">The container</param>
      //
      // -------------------------------------------------------------------------
      public ActiveDirectoryHelper(
         string name,
         string container = null,
         string userName = null,
         string password = null,
         ContextType contextType = ContextType.Domain,
         ContextOptions contextOptions = ContextOptions.Negotiate,
         string domainController = null)
      {
         // A Machine context naming the local host is switched to a null name, so the
         // PrincipalContext binds to the local machine store.
         if (contextType == ContextType.Machine && name != null && NetworkUtilities2.IsLocalHost(name, true))
         {
            name = null;
         }
         // Interlocked because helpers may be created on several threads. The counter counts every
         // helper created and is never decremented here.
         m_HelperNumber = Interlocked.Increment(ref s_HelperCount);
         Name = name;
         // Empty strings are turned into null so the context treats them as not supplied.
         Container = container.EmptyAsNull();
         m_PrincipalContext = FullDomainInfo.GetPrincipalContext(
            contextType: contextType,
            name: Name,
            container: Container,
            userName: userName.EmptyAsNull(),
            password: password.EmptyAsNull(),
            domainController: domainController.EmptyAsNull(),
            contextOptions: contextOptions);
         AdDebugMessage("Allocate new AD helper for  " + (domainController.EmptyAsNull() ?? Name));
      }

      #endregion

      #region users
      public List<UserPrincipal> FindAllUsers()
      {
         // An empty query-by-example principal matches every user in this context. The caller owns
         // the returned principals.
         using (UserPrincipal up = new UserPrincipal(m_PrincipalContext))
         using (PrincipalSearcher ps = new PrincipalSearcher(up))
         {
            return ps.FindAll().Cast<UserPrincipal>().ToList();
         }
      }

      /// <summary>
      /// A name with no leading or trailing whitespace is accepted as-is. A name with such
      /// whitespace matches only when it equals, ignoring case, the principal's sAMAccountName or
      /// the user part of its UPN, spaces included.
      /// </summary>
      internal static bool MatchPrincipalForSpaces(UserPrincipal up, string userName)
      {
         string standardUserName = GetUserName(userName);
         if (standardUserName.Trim() == standardUserName)
         {
            return true;
         }
         string userNameFromPrincipal = up.SamAccountName ?? "";
         if (standardUserName.EqualsInvariantIgnoreCase(userNameFromPrincipal))
         {
            return true;
         }
         // A missing UPN is replaced by a fixed non-blank value, so GetUserName's assertion holds.
         string upnNameFromPrincipal = GetUserName(up.UserPrincipalName ?? "du!!#mmy");
         if (standardUserName.EqualsInvariantIgnoreCase(upnNameFromPrincipal))
         {
            return true;
         }
         return false;
      }


      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// Finds a user principal by looking for the specified user name in the AD.
      /// </summary>
      /// <param name="userName">The user name</param>
      //
      // -------------------------------------------------------------------------
      public virtual UserPrincipal LookupUser(string userName, bool allowImplicitPrincipalName = false)
      {
         UserPrincipal up = UserPrincipal.FindByIdentity(m_PrincipalContext, userName);

         // FindByIdentity can return a principal for a name that differs only by surrounding
         // spaces. That match is rejected unless the spaced name really belongs to the principal.
         if (up != null && !MatchPrincipalForSpaces(up, userName))
         {
            return null;
         }
         return up;
      }

      public bool DeleteUser(string userName, bool throwIfNotFound = true)
      {
         using (UserPrincipal up = UserPrincipal.FindByIdentity(m_PrincipalContext, userName))
         {
            if (up == null)
            {
               // When the user is missing, the assertion fires only if throwIfNotFound is true.
               // Otherwise false is returned.
               Debugging.AlwaysAssert(UtilityError.UserNotFound, !throwIfNotFound, userName);
               return false;
            }
            up.Delete();
         }
         return true;
      }

      public List<string> GetGroupNames(string user)
      {
         return GetGroups(user).Select(g => g.Name).ToList();
      }

      public List<string> GetGroupNames(UserPrincipal user)
      {
         return GetGroups(user).Select(g => g.Name).ToList();
      }

      public bool IsMemberOf(string user, string groupName)
      {
         // Exact, case-sensitive comparison against the group names.
         return GetGroupNames(user).Contains(groupName);
      }

      public bool IsMemberOf(UserPrincipal user, string groupName)
      {
         return GetGroupNames(user).Contains(groupName);
      }

      public bool IsLocalAdministrator(UserPrincipal up)
      {
         return SecurityUtilities.UserHasLocalAdminPrivledges(up);
      }


      public static void AuthenticateUser(
         string userName,
         string password,
         out string samAccountName,
         out string netBiosDomainOrMachineName,
         out string principalName,
         out string dnsDomainName,
         out ContextType contextType,
         bool allowImplicitPrincipalName)
      {
         DebuggingNoTranslate.AlwaysAssert(!userName.IsNullOrWhiteSpace());
         DebuggingNoTranslate.AlwaysAssert(password != null);

         contextType = SplitUserName(
            userName,
            out samAccountName,
            out netBiosDomainOrMachineName,
            out principalName,
            out dnsDomainName);

         using (ActiveDirectoryHelper adh = new ActiveDirectoryHelper(
            name: netBiosDomainOrMachineName ?? dnsDomainName,
            contextType: contextType))
         {
            UserPrincipal up;
            // A UPN is passed through unchanged. Otherwise the name is rebuilt as "domain\sam"
            // from the split parts, with the domain part lower-cased. Example: "CORP\bob" becomes
            // "corp\bob".
            string name = principalName ?? (netBiosDomainOrMachineName + "\\" + samAccountName);
            using (ActiveDirectoryHelper adh1 = ActiveDirectorySet.GetHelper(adh.m_PrincipalContext))
            {
               // Failure is reported only by an exception from Authenticate. The returned groups
               // and principal are not used here.
               adh1.Authenticate(name, password, false, out up, allowImplicitPrincipalName);
            }
         }
      }
      #endregion
      #region groups

      // -------------------------------------------------------------------------
      //
      /// <param name="returnGroups">
      /// Return the groups
      /// </param>
      /// <remarks>
      /// This function will throw if:
      /// -  the authentication failed, e.g. bad user name and/or password
      /// -  groups are requested and for some weird reason they cannot be retrieved.
      /// </remarks>
      //
      // -------------------------------------------------------------------------
      protected virtual List<ActiveDirectoryGroup> Authenticate(string user, string password, bool returnGroups,
         out UserPrincipal up, bool allowImplicitPrincipalName, TextWriter debugStream = null)
      {
         up = null;
         // The base implementation only raises an assertion. Working calls go through a helper
         // from ActiveDirectorySet.GetHelper, as GetGroups(string) does.
         Debugging.AlwaysAssert(UtilityError.TheHelperProvidedByTheActivedirectorysetMustBeUsed, false);
         return null;
      }

      protected virtual List<ActiveDirectoryGroup> Authenticate(
         string user,
         string password,
         bool returnGroups,
         out UserPrincipal upOut,
         bool allowImplicitPrincipalName,
         out DateTime passwordExpiration,
         TextWriter debugStream)
      {
         upOut = null;
         passwordExpiration = DateTime.MinValue;
         Debugging.AlwaysAssert(UtilityError.TheHelperProvidedByTheActivedirectorysetMustBeUsed, false);
         return null;
      }

      public virtual List<ActiveDirectoryGroup> GetGroups(string userName)
      {
         // Delegates to the helper that ActiveDirectorySet supplies for the same context, and
         // disposes it after the call.
         using (ActiveDirectoryHelper adh = ActiveDirectorySet.GetHelper(m_PrincipalContext))
         {
            return adh.GetGroups(userName);
         }
      }

      public virtual List<ActiveDirectoryGroup> GetGroups(UserPrincipal user)
      {
         Debugging.AlwaysAssert(UtilityError.TheHelperProvidedByTheActivedirectorysetMustBeUsed, false);
         return null;
      }

      public List<string> GetGroupDistinguishedNames(string userName)
      {
         return GetGroups(userName).Select(g => g.DistinguishedName).ToList();
      }

      public List<string> GetGroupDistinguishedNames(UserPrincipal user)
      {
         return GetGroups(user).Select(g => g.DistinguishedName).ToList();
      }
      #endregion
      #region create

      public UserPrincipal CreateAccount(
         string userName,
         string password,
         string name = null,
         string givenName = null,
         string surname = null,
         string principalName = null,
         string displayName = null,
         bool enabled = true)
      {
         UserPrincipal up = new UserPrincipal(m_PrincipalContext);
         try
         {
            up.SamAccountName = userName;
            // On an unsaved principal the password is applied when Save runs. The password never
            // expires for every account created here.
            up.SetPassword(password);
            up.Enabled = enabled;
            up.PasswordNeverExpires = true;
            // Optional attributes are set only when non-empty, so the store keeps its defaults for
            // the rest.
            if (!string.IsNullOrEmpty(name))
            {
               up.Name = name;
            }
            if (!string.IsNullOrEmpty(givenName))
            {
               up.GivenName = givenName;
            }
            if (!string.IsNullOrEmpty(surname))
            {
               up.Surname = surname;
            }
            if (!string.IsNullOrEmpty(displayName))
            {
               up.DisplayName = displayName;
            }
            if (!string.IsNullOrEmpty(principalName))
            {
               up.UserPrincipalName = principalName;
            }
            up.Save();
            return up;
         }
         catch
         {
            // On any failure the unsaved principal is disposed and the original exception is
            // rethrown. On success the caller owns the returned principal.
            up.Dispose();
            throw;
         }
      }

      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// Creates a new group.
      /// </summary>
      /// <param name="groupName">
      /// The group name</param>
      /// <param name="description">
      /// Description, can be null
      /// </param>
      /// <param name="groupScope">
      /// .NET group scope</param>
      /// <param name="securityGroup">
      /// Is this a security group?</param>
      //
      // -------------------------------------------------------------------------
      public GroupPrincipal CreateGroup(string groupName, string description, GroupScope groupScope,
         bool securityGroup)
      {
         // Same ownership rule as CreateAccount. The caller disposes the group on success, and it
         // is disposed here on failure.
         GroupPrincipal gp = new GroupPrincipal(m_PrincipalContext, groupName);
         try
         {
            gp.Description = description;
            gp.GroupScope = groupScope;
            gp.IsSecurityGroup = securityGroup;
            gp.Save();
            return gp;
         }
         catch
         {
            gp.Dispose();
            throw;
         }
      }

      public GroupPrincipal LookupGroup(string groupName)
      {
         return GroupPrincipal.FindByIdentity(m_PrincipalContext, groupName);
      }

      public bool DeleteGroup(string groupName, bool throwIfNotFound = true)
      {
         GroupPrincipal up = LookupGroup(groupName);
         if (up == null)
         {
            // The assertion fires only if throwIfNotFound is true. Otherwise a missing group
            // returns false.
            Debugging.AlwaysAssert(UtilityError.GroupNotFound, !throwIfNotFound, groupName);
            return false;
         }
         up.Delete();
         return true;
      }

      public void AddGroupsToUser(string user, string[] groups)
      {
         UserPrincipal up = LookupUser(user);
         // Each group is saved separately, so a failure part way leaves the earlier groups already
         // changed.
         foreach (GroupPrincipal gp in groups.Select(g => LookupGroup(g)))
         {
            gp.Members.Add(up);
            gp.Save();
         }
      }
      public void RemoveGroupsFromUser(string user, string[] groups)
      {
         UserPrincipal up = LookupUser(user);
         foreach (GroupPrincipal gp in groups.Select(g => LookupGroup(g)))
         {
            gp.Members.Remove(up);
            gp.Save();
         }
      }

      public void AddUserToLocalGroup(string user, string group)
      {
         Debugging.AlwaysAssert(UtilityError.NotYetImplemented, false);
      }
      public void RemoveUserFromLocalGroup(string user, string group)
      {
         Debugging.AlwaysAssert(UtilityError.NotYetImplemented, false);
      }
      #endregion
      #region validate credentials

      protected virtual UserPrincipal GetUserPrincipal(string user, bool allowImplicitPrincipalName)
      {
         using (ActiveDirectoryHelper adh = ActiveDirectorySet.GetHelper(m_PrincipalContext))
         {
            return adh.GetUserPrincipal(user, allowImplicitPrincipalName);
         }
      }
      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// Authenticates the specified user and password combination.
      /// </summary>
      /// <param name="allowImplicitPrincipalName">
      /// Whether to allow searches for principals without a specified userPrincipalName by using other attibutes.
      /// </param>
      //
      // -------------------------------------------------------------------------
      public bool ValidateCredentials(string user, string password, bool allowImplicitPrincipalName = false,
         ContextOptions contextOptions= ContextOptions.Negotiate, bool debugMode = false,
         TextWriter debugStream = null)
      {
         DebuggingNoTranslate.AlwaysAssert(user != null);
         
         string explicitLoginName = user;
         // A name without '@' is first resolved to a principal and turned into its standard login
         // name. That lookup runs outside the try, so failures there are not logged below.
         if (!explicitLoginName.Contains("@"))
         {
            explicitLoginName = ActiveDirectoryEx.GetStdLoginName(GetUserPrincipal(user, allowImplicitPrincipalName), allowImplicitPrincipalName);
         }
         
         try
         {
            using (Timed.Block("ValidateCredentials"))
            {
               // Machine contexts always use the two-argument overload, so contextOptions affects
               // only domain contexts.
               bool b = m_PrincipalContext.ContextType == ContextType.Machine ?
                  m_PrincipalContext.ValidateCredentials(explicitLoginName, password) :
                  m_PrincipalContext.ValidateCredentials(explicitLoginName, password, contextOptions);
               AdDebugMessage(
                  debugMode,
                  debugStream ?? Console.Out,
                  "ValidateCredentials {0} {1} => {2}", 
                  explicitLoginName, m_PrincipalContext.ContextType, b);
               return b;
            }
         }
         catch (Exception e)
         {
            AdDebugMessage(
               debugMode,
               debugStream ?? Console.Out,
               "ValidateCredentials exception {0} {1} => {2}", 
               explicitLoginName, m_PrincipalContext.ContextType, e.Message);
            // The catch only logs; the original exception reaches the caller unchanged.
            throw;
         }
      }

      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// Checks whether the user with the specified user name can be authenticated
      /// using the specified password.
      /// </summary>
      //
      // -------------------------------------------------------------------------
      public bool ValidateCredentials(UserPrincipal user, string password,
         ContextOptions contextOptions= ContextOptions.Negotiate, bool debugMode = false,
         TextWriter debugStream = null)
      {
         try
         {
            using (Timed.Block("ValidateCredentialsUP"))
            {
               string loginName;
               // With Negotiate the sAMAccountName is preferred, and the UPN is used only when
               // there is no account name. Without Negotiate only the UPN is used. The log line
               // shows the UPN either way.
               if (contextOptions.HasFlag(ContextOptions.Negotiate))
               {
                  loginName = user.SamAccountName.EmptyAsNull() ?? user.UserPrincipalName;
               }
               else
               {
                  loginName = user.UserPrincipalName;
               }
               bool b = m_PrincipalContext.ContextType == ContextType.Machine ?
                  m_PrincipalContext.ValidateCredentials(loginName, password) :
                  m_PrincipalContext.ValidateCredentials(loginName, password, contextOptions);
               AdDebugMessage(
                  debugMode,
                  debugStream ?? Console.Out,
                  "ValidateCredentialsUP {0} {1} => {2}",
                  user.UserPrincipalName, m_PrincipalContext.ContextType, b);
               return b;
            }
         }
         catch(Exception e)
         {
            string exceptionString = e.ToString();
            AdDebugMessage(
               debugMode,
               debugStream ?? Console.Out,
               "ValidateCredentialsUP exception {0} {1} => {2}",
               user.UserPrincipalName, m_PrincipalContext.ContextType, exceptionString);
            throw;
         }
      }
      #endregion

      #region static messaging
      // -------------------------------------------------------------------------
      //
      /// <summary> Log some text into a debugging output if this function is enabled.
      /// A message is send to the output if Enabled is not false, and in case Enabled is
      /// null only if the debugger is attached.
      /// </summary>
      /// <param name="enabled">
      /// If true or if Enabled is null and the debugger is attached and if the specified stream is null
      /// The debugging output will be written to the Debugging.AsyncLogFile method, otherwise it will
      /// be written to the specified stream.
      /// </param>
      /// <param name="debugDestination">
      /// A stream to receive the debugging output. If null is specified the debugging output will
      /// be writte to the log file.
      /// </param>
      /// <param name="format">
      /// Debugging message format.
      /// </param>
      /// <param name="args">
      /// Debugging message arguments.
      /// </param>
      //
      // -------------------------------------------------------------------------
      public static void AdDebugMessage(bool enabled, TextWriter debugDestination, string format, params object[] args)
      {
         DebuggingNoTranslate.DebugMessage(enabled, debugDestination, "ActiveDirectory: ", format, args);
      }

      // -------------------------------------------------------------------------
      //
      /// <summary> Log some text into the debugging output if authentication debugging is enabled.
      /// This function prepends the text "ActiveDirectory: " to the message.
      /// </summary>
      /// <param name="format">
      /// Debugging message format.
      /// </param>
      /// <param name="args">
      /// Debugging message arguments.
      /// </param>
      //
      // -------------------------------------------------------------------------
      public static void AdDebugMessage(string format, params object[] args)
      {
         // Routed to the log file (null destination), gated by
         // ActiveDirectorySet.AuthenticationDebugEnabled.
         AdDebugMessage(ActiveDirectorySet.AuthenticationDebugEnabled, null, format, args);
      }
      #endregion

      #region acct management

      public virtual void AuthenticateUser(string user, string password, bool allowImplicitPrincipalName = false)
      {
         using (ActiveDirectoryHelper adh = ActiveDirectorySet.GetHelper(m_PrincipalContext))
         {
            adh.AuthenticateUser(user, password, allowImplicitPrincipalName);
         }
      }

      public virtual AuthenticationResult ChangePassword(string user, string oldPassword, string newPassword)
      {
         Debugging.AlwaysAssert(UtilityError.TheHelperProvidedByTheActivedirectorysetMustBeUsed, false);
         return null;
      }


      public virtual void ResetPasswordForUnitTesting(string user, string newPassword, bool expirePasswordNow)
      {
         Debugging.AlwaysAssert(UtilityError.TheHelperProvidedByTheActivedirectorysetMustBeUsed, false);
      }

      public virtual List<ActiveDirectoryGroup> AuthenticateUserAndGetGroups(string user, string password, bool allowImplicitPrincipalName = false)
      {
         Debugging.AlwaysAssert(UtilityError.TheHelperProvidedByTheActivedirectorysetMustBeUsed, false);
         return null;
      }

      public virtual DirectoryEntry GetDirectoryEntry()
      {
         Debugging.AlwaysAssert(UtilityError.TheHelperProvidedByTheActivedirectorysetMustBeUsed, false);
         return null;
      }


      public virtual AuthenticationResult GetUserAuthenticationInformation(string user, string password,
         bool getGroupsToo, List<string> adAttributesOfInterest, bool allowImplicitPrincipalName,
         bool skipCanChangePassword, TextWriter debugStream = null)
      {
         Debugging.AlwaysAssert(UtilityError.TheHelperProvidedByTheActivedirectorysetMustBeUsed, false);
         return null;
      }

      #endregion

      #region search
      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// Gets the filter used by the new DirectorySearcher object.
      /// </summary>
      //
      // -------------------------------------------------------------------------
      static string GetDirectorySearcherFilter()
      {
         using (DirectorySearcher ds = new DirectorySearcher())
         {
            return ds.Filter;
         }
      }

      public enum HowMany
      {
         One = 1,
         Default = 0,
         All = -1,
      }

      public enum SearchFor
      {
         /// <summary>
         /// Users, Groups and UsersAndGroups each select a different objectClass filter in Search.
         /// </summary>
         Users = 1,
         Groups = 2,
         UsersAndGroups = 3,
      }

      public SearchResultCollection Search(
         SearchFor searchFor,
         string likeValue = null,
         IEnumerable<IFilterItem> additionalFilters = null,
         IEnumerable<string> propertiesToLoad = null,
         HowMany howMany = HowMany.All)
      {
         return Search(searchFor, likeValue, (int)howMany, additionalFilters, propertiesToLoad);
      }

      public SearchResultCollection SearchOne(
         SearchFor searchFor,
         string likeValue = null,
         IEnumerable<IFilterItem> additionalFilters = null,
         IEnumerable<string> propertiesToLoad = null)
      {
         return Search(searchFor, likeValue, additionalFilters, propertiesToLoad, HowMany.One);
      }

      public SearchResultCollection SearchAll(
         SearchFor searchFor,
         string likeValue = null,
         IEnumerable<IFilterItem> additionalFilters = null,
         IEnumerable<string> propertiesToLoad = null)
      {
         return Search(searchFor, likeValue, additionalFilters, propertiesToLoad, HowMany.All);
      }
      // -------------------------------------------------------------------------
      //
      /// <param name="maxReturnValues">
      /// 0 - no result filter limit
      /// 1 - one result only
      /// negative - no active directory limit (it something like "all")
      /// other positive - any other limit
      /// </param>
      //
      // -------------------------------------------------------------------------
      public SearchResultCollection Search(
         SearchFor searchFor,
         string likeValue,
         int maxReturnValues,
         IEnumerable<IFilterItem> additionalFilters = null,
         IEnumerable<string> propertiesToLoad = null)
      {
         // Valid range is -1 to 1000. HowMany values are cast straight into this parameter (One =
         // 1, Default = 0, All = -1).
         DebuggingNoTranslate.AlwaysAssert(maxReturnValues >= -1);
         DebuggingNoTranslate.AlwaysAssert(maxReturnValues <= 1000);

         List<string> properties = new List<string>();
         // objectClass is always loaded first, so every result carries its class even when the
         // caller asks for no properties. A caller who also lists it gets it twice in the list.
         properties.Add(c_objectClassPropertyName);
         if (propertiesToLoad != null)
         {
            foreach (string pl in propertiesToLoad)
            {
               properties.Add(pl);
            }
         }
         using (DirectorySearcher ds = new DirectorySearcher("", properties.ToArray()))
         {
            switch(searchFor)
            {
               case SearchFor.Users:
                  ActiveDirectoryEx.AddToFilter(ds, c_objectClassPropertyName, "user");
                  break;
               case SearchFor.Groups:
                  ActiveDirectoryEx.AddToFilter(ds, c_objectClassPropertyName, "group");
                  break;
               case SearchFor.UsersAndGroups:
                  ActiveDirectoryEx.AddToFilter(ds, new OR_FilterItem()
                  {
                     FilterItems = new []
                     {
                        new FilterItem() {PropertyName = c_objectClassPropertyName, PropertyValue = "user"},
                        new FilterItem() {PropertyName = c_objectClassPropertyName, PropertyValue = "group"}
                     }
                  });
                  break;
            }

            string f = ds.Filter;
            // Computer objects also carry objectClass "user", so without this outer AND, a Users
            // search would return machine accounts too. The exclusion wraps whatever class filter
            // was built above. If searchFor is none of the known values, no class filter was added
            // and only the computer exclusion applies.
            f = $"(&(!({c_objectClassPropertyName}=computer)){f})";
            ds.Filter = f;

            if (likeValue != null)
            {
               // The converted pattern is matched against either sAMAccountName or cn.
               likeValue = SearchExpresionUtilities.ToActiveDirectoryLike(likeValue);
               ActiveDirectoryEx.AddToFilter(ds, new OR_FilterItem()
               {
                  FilterItems = new IFilterItem[]
                  { 
                     new FilterItem() { PropertyName = c_sAMAccountNamePropertyName, PropertyValue = likeValue },
                     new FilterItem() { PropertyName = c_cnPropertyName, PropertyValue = likeValue }
                  }
               });
            }

            if (additionalFilters != null)
            {
               // Each extra filter is added in the order given, after the class, computer and name
               // filters.
               foreach (IFilterItem fi in additionalFilters)
               {
                  ActiveDirectoryEx.AddToFilter(ds, fi);
               }
            }

            // Limits above 1000 are treated like HowMany.All and retrieved by paging.
            if (maxReturnValues > 1000)
            {
               maxReturnValues = -1;
            }

            // Mapping of the limit. 1 sets SizeLimit 1. -1 turns on paging with 1000 entries per
            // page, so result sets larger than one server page are still returned in full. 0 sets
            // no client limit, so the server's own limit applies. Any other value from 2 to 1000
            // becomes the SizeLimit.
            switch (maxReturnValues)
            {
               case 1:
                  ds.SizeLimit = 1;
                  break;
               case -1:
                  ds.PageSize = 1000;
                  break;
               case 0:
                  ds.SizeLimit = 0;
                  break;
               default:
                  ds.SizeLimit = maxReturnValues;
                  break;
            }
            return Search(ds);
         }
      }

      public virtual SearchResultCollection Search(DirectorySearcher searcher)
      {
         Debugging.AlwaysAssert(UtilityError.TheHelperProvidedByTheActivedirectorysetMustBeUsed, false);
         return null;
      }

      #endregion

      #region implementation details
      #region predicate classes

      #region IFilterItem

      public interface IFilterItem
      {
         /// <summary>
         /// The filter text comes from ToString. Each implementation returns one parenthesized LDAP
         /// filter fragment.
         /// </summary>
         string ToString();
      }
      #endregion

      #region FilterItem

      public class FilterItem: IFilterItem
      {
         public string PropertyName;

         /// <summary>
         /// Other LDAP comparison operators such as "&gt;=" or "~=" can be set here.
         /// </summary>
         public string Operator = "=";

         public string PropertyValue;
         public override string ToString()
         {
            // PropertyValue is inserted verbatim, so wildcards and filter special characters keep
            // their LDAP meaning. Example: cn, "=", "bob*" gives "(cn=bob*)".
            return "(" + this.PropertyName + Operator + this.PropertyValue + ")";
         }
      }

      #endregion
      #region NOT_FilterItem
      public class NOT_FilterItem: IFilterItem
      {
         public const string c_Operator = "(!";

         public IFilterItem FilterItem;

         public override string ToString()
         {
            // With no inner item this yields "(!)".
            return c_Operator + (this.FilterItem == null? "": FilterItem.ToString()) + ")";
         }
      }
      #endregion
      #region AND_FilterItem
      public class AND_FilterItem: IFilterItem
      {
         public const string c_Operator = "(&";

         public IEnumerable<IFilterItem> FilterItems;
         
         public override string ToString()
         {
            // With no items this yields "(&)".
            return c_Operator + (FilterItems == null? "": ListUtilities.ConcatenateToString(FilterItems)) + ")";
         }
      }
      #endregion
      #region OR_FilterItem
      public class OR_FilterItem: IFilterItem
      {
         public const string c_Operator = "(|";

         public IEnumerable<IFilterItem> FilterItems;

         public override string ToString()
         {
            // With no items this yields "(|)".
            return c_Operator + (FilterItems == null? "": ListUtilities.ConcatenateToString(FilterItems)) + ")";
         }
      }
      #endregion
      #endregion

      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// A LDAP URL for the default NC if this helper is bound to a domain, or
      /// for our local machine.
      /// </summary>
      //
      // -------------------------------------------------------------------------
      public string LdapUrl
      {
         get
         {
            if (Name == null)
            {
               using (var rootDse = new DirectoryEntry("LDAP://RootDSE"))
               {
                  return "LDAP://" + rootDse.Properties["defaultNamingContext"].Value;
               }
            }
            return string.Format("LDAP://{0}/dc={1}", Name,
               ListUtilities.ConcatenateToString(Name.Split('.'), ",dc=", int.MaxValue));
         }
      }

      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// Return all organizational units.
      /// </summary>
      //
      // -------------------------------------------------------------------------
      public List<string> AllOrganizationalUnits()
      {
         using (var root = new DirectoryEntry(LdapUrl))
         using (var searcher = new DirectorySearcher(root))
         { 
            // Subtree scope from the domain root, so nested OUs are included. Each result is
            // returned as its ADsPath.
            searcher.SearchScope = System.DirectoryServices.SearchScope.Subtree;
            searcher.Filter = "(ou=*)";
            return searcher.FindAll()
               .Cast<SearchResult>()
               .Select(r => r.GetDirectoryEntry().Path)
               .ToList();
         }
      }
      #endregion

      #region finilization, disposal

      #region destructor
      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// The destructor.
      /// </summary>
      //
      // -------------------------------------------------------------------------
      ~ActiveDirectoryHelper()
      {
         Dispose(false);
      }
      #endregion
      #region Dispose
      // -------------------------------------------------------------------------
      //
      /// <summary>
      /// The Dispose method.
      /// </summary>
      //
      // -------------------------------------------------------------------------
      protected virtual void Dispose(bool disposing)
      {
         if (!m_Disposed)
         {
            // Disposal from the finalizer (disposing false) must not touch the PrincipalContext,
            // because that managed object may already have been finalized. Later calls are no-ops
            // because of m_Disposed. Context returns null afterwards.
            if (disposing && m_PrincipalContext != null)
            {
               m_PrincipalContext.Dispose();
               m_PrincipalContext = null;
            }
            m_Disposed = true;
         }
      }
      #endregion
      #region IDisposable Members
      public virtual void Dispose()
      {
         Dispose(true);
         // The finalizer no longer needs to run once the context has been released here.
         GC.SuppressFinalize(this);
      }
      #endregion
      #endregion
   }
}
