/*
 * Builds credentials by mapping three fixed user names to stored passwords when the object is
 * created. Any other name throws a TranslationException, so an unrecognised name never yields an
 * instance.
 */
using Lorsalia.Utilities.Generic;

namespace Lorsalia.CloudConnect.Utilities {
  public class SpaceCredentials {
    public string Name { get; set; }
    public string Password { get; set; }

    public SpaceCredentials(string name) {
      Name = name;
      Password = GetPassword(name);
    }

    /// <summary>
    /// Matching ignores case, so "ClientUser" and "CLIENTUSER" both take the second branch. A null
    /// user throws before any comparison runs.
    /// </summary>
    public static string GetPassword(string user) {
      if (user.Equals("regularUser", System.StringComparison.InvariantCultureIgnoreCase)) {
        return "<REGULAR_USER_PASSWORD>";
      }
      else if (user.Equals("clientUser", System.StringComparison.InvariantCultureIgnoreCase)) {
        return "<CLIENT_USER_PASSWORD>";
      }
      else if (user.Equals("adminXapUser", System.StringComparison.InvariantCultureIgnoreCase)) {
        return "<ADMIN_XAP_USER_PASSWORD>";
      }
      throw new TranslationException(TranslatableMessage.Create(CloudConnectUtilitiesException.UnknownUser));
    }

    public override string ToString() {
      return $"<SpaceCredentials {Name} {Password}>";
    }
  }
}
