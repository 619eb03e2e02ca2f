/*
 * Stores a session's connection settings as XML text in the space. The object is routed by the
 * admin session id and identified by a separate settings id that the caller supplies. DeepCompare
 * checks the id, the XML and the session id, and asserts the property count.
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
  public class SessionShadowConnectionSettings : IDeepComparable
  {

    /// <summary>
    /// Routes on the same value as AdminSession, so a session and its settings share a routing key.
    /// </summary>
    [SpaceRouting]
    public string AdminSessionId { get; set; }


    /// <summary>
    /// Not generated, so the caller must set it before writing.
    /// </summary>
    [SpaceID(AutoGenerate = false)]
    public string ConnectionSettingsId { get; set; }

    /// <summary>
    /// Always false, as on AdminSession.
    /// </summary>
    [SpacePersist]
    public bool PersistNever { get { return false; } }


    #region Public Client Properties


    public string ConnectionSettings { get; set; }  // Store Property Set as XML

    #endregion

    #region Implementation of IDeepComparable

    public bool DeepCompare(object compareTo)
    {
      // The count of four includes the constant PersistNever, which the comparison skips; a null
      // or different-typed compareTo returns false.
      DeepCompareUtils.AssertPropertyCount<SessionShadowConnectionSettings>(this, 4);
      SessionShadowConnectionSettings that = compareTo as SessionShadowConnectionSettings;
      return DeepCompareUtils.Result(that != null &&
        ConnectionSettingsId == that.ConnectionSettingsId &&
        ConnectionSettings == that.ConnectionSettings &&
        AdminSessionId == that.AdminSessionId);
    }

    #endregion
  }
}
