using System;

namespace Lorsalia.Utilities.Generic
{
  /// <summary>
  /// Encapsulates information regarding the source or context of a problem message.
  /// </summary>
  public class SourceInfo
  {
    public string SourceType;
    public string SourceId;
    public string SubTypeName;
    /// <summary>
    /// Constructs a new SourceInfo object.
    /// </summary>
    /// <param name="typeName">Type of the source that generated the problem. Should usually be FourLetterConstants</param>
    /// <param name="id">Unique id of the object that generated the problem, can be null.</param>
    /// <param name="subTypeName">Type of the "source" of the problem. Can be null.</param>
    public SourceInfo(string typeName, string id, string subTypeName)
    {
      // Values are stored as given. ProblemMessage copies these three fields, and a null in any of
      // them is carried through.
      SourceType = typeName;
      SourceId = id;
      SubTypeName = subTypeName;
    }
  }
}
