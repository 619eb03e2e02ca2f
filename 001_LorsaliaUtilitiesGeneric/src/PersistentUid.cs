namespace Lorsalia.Utilities.Generic
{
  using System;
  using System.IO;
  using System.Reflection;
  using System.Text.RegularExpressions;

  /// <summary>
  /// Stores one GUID string per object type, plus an optional disambiguation id, in a small text
  /// file.
  /// </summary>
  public static class PersistentUid
  {
    private static String PersistentIdFile(
      String appDir, String objectType,
      StandaloneServerUidStorage storage,
      String disambiguationId = null)
    {
      String persistentFile = null;

      if (null != disambiguationId)
      {
        // replace all non alphabetic, non numeric or hyphen with underscore. This guarantees that we would not
        // attempt to create a file in a path that is outside the application data folder
        disambiguationId = Regex.Replace(disambiguationId, "[^a-z0-9-]", @"_", RegexOptions.IgnoreCase);
      }

      // Example: objectType "srv" with disambiguationId "a/b" gives "srv-id-a_b.text". A null or
      // empty id gives "srv-id.text".
      String persistentFileName = objectType +
        @"-id" + (String.IsNullOrEmpty(disambiguationId) ? "" : @"-" + disambiguationId) + ".text";
      if (storage == StandaloneServerUidStorage.AppData)
      {
        persistentFile = Path.Combine(appDir, persistentFileName);
      }
      else if (storage == StandaloneServerUidStorage.LocalDirectory)
      {
        persistentFile = Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location), persistentFileName);
      }

      // Any other storage value yields null. GetPersistentUid then returns defaultUid, and
      // SavePersistentUid writes nothing.
      return persistentFile;
    }

    private static Boolean IsUniqueId(String uid)
    {
      try
      {
        // Any format the Guid constructor accepts counts as valid. Null or unparsable text returns
        // false.
        new Guid(uid);
        return true;
      }
      catch
      {
        return false;
      }
    }

    /// <param name="disambiguationId">
    /// Optional string identifier that is used to distinguish persistent ids between different
    /// devices within the same object type
    /// </param>
    /// <returns>
    /// The loaded persistent id, null in case the id is not valid or when the identifier file does not exist
    /// </returns>
    public static String GetPersistentUid(
      String appdir, String objectType,
      StandaloneServerUidStorage storage,
      String disambiguationId = null,
      String defaultUid = null)
    {
      String persistantFile = PersistentIdFile(appdir, objectType, storage, disambiguationId);
      if (null != persistantFile)
      {
        if (File.Exists(persistantFile))
        {
          // Trimming lets a trailing newline from a hand-edited file still parse as a GUID.
          String uid = File.ReadAllText(persistantFile).Trim();
          if (!IsUniqueId(uid))
          {
            DebuggingNoTranslate.OutputDebugString("guid saved in " + persistantFile + " was incorrect");
            // Unreadable content yields null, not defaultUid. defaultUid is only returned when no
            // file path can be built.
            return null;
          }
          return uid;
        }
        return null;
      }
      else
      {
        return defaultUid;
      }
    }

    public static void SavePersistentUid(
      String appdir, String id, String objectType,
      StandaloneServerUidStorage storage,
      String disambiguationId = null)
    {
      String persistantFile = PersistentIdFile(appdir, objectType, storage, disambiguationId);
      if (null != persistantFile)
      {
        if (!Directory.Exists(Path.GetDirectoryName(persistantFile)))
        {
          // Creates the folder on the first save, so a fresh machine does not fail with a
          // missing-directory error.
          Directory.CreateDirectory(Path.GetDirectoryName(persistantFile));
        }
        File.WriteAllText(persistantFile, id);
      }
    }
  }
}
