// Namespaces that first-commit files import but that hold none of the types they use.
namespace Lorsalia.Utilities.Interfaces { }
namespace EsUtilities { }
namespace Lorsalia.Security { }
namespace Lorsalia.Configuration { }
namespace Lorsalia.Utilities.Generic.SystemInformationEx { }
namespace Win32 { }

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Imported with "using static" by ActiveDirectoryHelper; it holds no member any file uses.
    /// </summary>
    public static class UtilityEvents
    {
    }
}
