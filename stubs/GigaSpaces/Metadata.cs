// Stand-in for GigaSpaces XAP.NET: the entity attributes, their enums and the namespaces callers import.
using System;

namespace GigaSpaces.Core.Metadata
{
  public enum FifoSupport { Operation = 1, All = 2, ALL = All }
  public enum SpaceIndexType { Basic = 1, Extended = 2, Ordered = 3 }
  public enum StorageType { Objects = 1 }

  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
  public class SpaceClassAttribute : Attribute { public FifoSupport FifoSupport { get; set; } }

  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public class SpaceIDAttribute : Attribute { public bool AutoGenerate { get; set; } }

  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public class SpaceRoutingAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
  public class SpaceIndexAttribute : Attribute
  {
    public SpaceIndexType Type { get; set; }
    public string Path { get; set; }
  }

  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public class SpacePersistAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public class SpaceVersionAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public class SpaceExcludeAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public class SpacePropertyAttribute : Attribute { public StorageType StorageType { get; set; } }
}

namespace GigaSpaces.XAP.Remoting.Routing
{
  /// <summary>Marks the parameter whose value picks the partition (service instance) a call goes to.</summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public class ServiceRoutingAttribute : Attribute { }
}

namespace GigaSpaces.Core.Admin.ServiceGrid.ProcessingUnit
{
  /// <summary>
  /// Only Undeployed is declared in this stub, whereas the library's DeploymentStatus also lists
  /// the other deployment states a processing unit can be in.
  /// </summary>
  public enum DeploymentStatus { Undeployed = 1 }
}

// Namespaces the callers import without using a type from them: each needs one type to exist.
namespace GigaSpaces.Client { internal static class NamespaceMarker { } }
namespace GigaSpaces.Partitioned { internal static class NamespaceMarker { } }
namespace GigaSpaces.Core.Executors { internal static class NamespaceMarker { } }
namespace GigaSpaces.Core.Linq { internal static class NamespaceMarker { } }
namespace GigaSpaces.XAP.Client { internal static class NamespaceMarker { } }
namespace GigaSpaces.XAP.Space { internal static class NamespaceMarker { } }
namespace GigaSpaces.XAP.Space.Metadata { internal static class NamespaceMarker { } }
