namespace Lorsalia.Utilities.Generic
{
  using System;
  using System.Runtime.InteropServices;
  using Win32;

  /// <summary>
  /// Each check compares Major and Minor, and most also check ProductType. ProductType 1 is a
  /// workstation (client) edition and any other value is a server edition, so each client/server
  /// pair below splits on that test.
  /// </summary>
  public static class OperatingSystemVersionExtensions
  {
    /// <summary>
    /// Check if we are running under Windows
    /// </summary>
    /// <returns>True if the OS is Windows, otherwise false</returns>
    public static bool IsWindows()
    {
      // This checks the platform the process is running on. It does not read any
      // OperatingSystemVersion instance.
      return RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
    }

    /// <summary>
    /// Check if we are running under macOS.
    /// </summary>
    /// <returns>True if the OS is macOS, otherwise false</returns>
    public static bool IsMacOS()
    {
      return RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
    }

    /// <summary>
    /// Check if we are running under Linux.
    /// </summary>
    /// <returns>True if the OS is Linux, otherwise false</returns>
    public static bool IsLinux()
    {
      return RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
    }

    /// <summary>
    /// Check if an OperatingSystemVersion instance indicates that we are running under Windows 2000
    /// </summary>
    /// <param name="vers">The <see cref="OperatingSystemVersion"/> instance to use as input</param>
    /// <returns>True if the OS is Windows 2000, otherwise false</returns>
    public static bool IsWindows2000(this OperatingSystemVersion vers)
    {
      // Version 5.0 matches here for every ProductType.
      return (vers.Major == 5 && vers.Minor == 0);
    }

    /// <summary>
    /// Check if an OperatingSystemVersion instance indicates that we are running under Windows XP
    /// </summary>
    /// <param name="vers">The <see cref="OperatingSystemVersion"/> instance to use as input</param>
    /// <returns>True if the OS is Windows XP, otherwise false</returns>
    public static bool IsWindowsXP(this OperatingSystemVersion vers)
    {
      // Version 5.2 is shared by Windows Server 2003 and the 64-bit client edition. A 5.2
      // workstation on 64-bit therefore counts as XP, and 5.1 always does.
      return (vers.Major == 5 && vers.Minor == 1 ||
              (vers.Major == 5 && vers.Minor == 2 && vers.ProductType == 1 && vers.Is64bit));
    }

    /// <summary>
    /// Check if an OperatingSystemVersion instance indicates that we are running under Windows Server 2003
    /// </summary>
    /// <param name="vers">The <see cref="OperatingSystemVersion"/> instance to use as input</param>
    /// <returns>True if the OS is Windows Server 2003, otherwise false</returns>
    public static bool IsWindows2003(this OperatingSystemVersion vers)
    {
      // The negated clause is the XP test for 5.2, so every 5.2 value matches exactly one of
      // IsWindowsXP and IsWindows2003.
      return (vers.Major == 5 && vers.Minor == 2 &&
              !(vers.Major == 5 && vers.Minor == 2 && vers.ProductType == 1 && vers.Is64bit));
    }

    /// <summary>
    /// Check if an OperatingSystemVersion instance indicates that we are running under Windows 7
    /// </summary>
    /// <param name="vers">The <see cref="OperatingSystemVersion"/> instance to use as input</param>
    /// <returns>True if the OS is Windows 7, otherwise false</returns>
    public static bool IsWindows7(this OperatingSystemVersion vers)
    {
      // Version 6.1 is shared with Windows Server 2008 R2. Only ProductType separates the two.
      return (vers.Major == 6 && vers.Minor == 1 && vers.ProductType == 1);
    }

    /// <summary>
    /// Check if an OperatingSystemVersion instance indicates that we are running under Windows 2008 R2
    /// </summary>
    /// <param name="vers">The <see cref="OperatingSystemVersion"/> instance to use as input</param>
    /// <returns>True if the OS is Windows 2008 R2, otherwise false</returns>
    public static bool IsWindows2008R2(this OperatingSystemVersion vers)
    {
      // Any ProductType other than 1 counts as a server here, including both domain controller and
      // server values.
      return (vers.Major == 6 && vers.Minor == 1 && !(vers.ProductType == 1));
    }

    /// <summary>
    /// Check if an OperatingSystemVersion instance indicates that we are running under Windows Vista
    /// </summary>
    /// <param name="vers">The <see cref="OperatingSystemVersion"/> instance to use as input</param>
    /// <returns>True if the OS is Windows Vista, otherwise false</returns>
    public static bool IsWindowsVista(this OperatingSystemVersion vers)
    {
      // Version 6.0 is shared with Windows Server 2008. IsWindows2008 below takes the
      // non-workstation half.
      return (vers.Major == 6 && vers.Minor == 0 && vers.ProductType == 1);
    }

    /// <summary>
    /// Check if an OperatingSystemVersion instance indicates that we are running under Windows Server 2008
    /// </summary>
    /// <param name="vers">The <see cref="OperatingSystemVersion"/> instance to use as input</param>
    /// <returns>True if the OS is Windows Server 2008, otherwise false</returns>
    public static bool IsWindows2008(this OperatingSystemVersion vers)
    {
      return (vers.Major == 6 && vers.Minor == 0 && !(vers.ProductType == 1));
    }

    /// <summary>
    /// Check if an OperatingSystemVersion instance indicates that we are running under Windows 8
    /// </summary>
    /// <param name="vers">The <see cref="OperatingSystemVersion"/> instance to use as input</param>
    /// <returns>True if the OS is Windows 8, otherwise false</returns>
    public static bool IsWindows8(this OperatingSystemVersion vers)
    {
      // Version 6.2 is shared with Windows Server 2012 and split on ProductType.
      return (vers.Major == 6 && vers.Minor == 2 && vers.ProductType == 1);
    }

    /// <summary>
    /// Check if an OperatingSystemVersion instance indicates that we are running under Windows Server 2012
    /// </summary>
    /// <param name="vers">The <see cref="OperatingSystemVersion"/> instance to use as input</param>
    /// <returns>True if the OS is Windows Server 2012, otherwise false</returns>
    public static bool IsWindows2012(this OperatingSystemVersion vers)
    {
      return (vers.Major == 6 && vers.Minor == 2 && !(vers.ProductType == 1));
    }

    /// <summary>
    /// Check if an OperatingSystemVersion instance indicates that we are running under Windows 8.1
    /// </summary>
    /// <param name="vers">The <see cref="OperatingSystemVersion"/> instance to use as input</param>
    /// <returns>True if the OS is Windows 8.1, otherwise false</returns>
    public static bool IsWindows81(this OperatingSystemVersion vers)
    {
      // Version 6.3 is shared with Windows Server 2012 R2 and split on ProductType.
      return (vers.Major == 6 && vers.Minor == 3 && vers.ProductType == 1);
    }

    /// <summary>
    /// Check if an OperatingSystemVersion instance indicates that we are running under Windows Server 2012 R2
    /// </summary>
    /// <param name="vers">The <see cref="OperatingSystemVersion"/> instance to use as input</param>
    /// <returns>True if the OS is Windows Server 2012 R2, otherwise false</returns>
    public static bool IsWindows2012R2(this OperatingSystemVersion vers)
    {
      return (vers.Major == 6 && vers.Minor == 3 && !(vers.ProductType == 1));
    }

    /// <summary>
    /// Check if an OperatingSystemVersion instance indicates that we are running under Windows 10
    /// </summary>
    /// <param name="vers">The <see cref="OperatingSystemVersion"/> instance to use as input</param>
    /// <returns>True if the OS is Windows 10, otherwise false</returns>
    public static bool IsWindows10(this OperatingSystemVersion vers)
    {
      // Version 10.0 is shared with the server editions. Windows 11 also reports 10.0, and no
      // build number is checked here.
      return (vers.Major == 10 && vers.Minor == 0 && vers.ProductType == 1);
    }

    /// <summary>
    /// Check if an OperatingSystemVersion instance indicates that we are running under Windows Server 2016 or 2019
    /// </summary>
    /// <param name="vers">The <see cref="OperatingSystemVersion"/> instance to use as input</param>
    /// <returns>True if the OS is Windows Server 2016 or 2019, otherwise false</returns>
    public static bool IsWindows2016Or2019(this OperatingSystemVersion vers)
    {
      // Only Major and Minor are compared, so 2016 and 2019 cannot be told apart here.
      return (vers.Major == 10 && vers.Minor == 0 && !(vers.ProductType == 1));
    }

    /// <summary>
    /// Check if an OperatingSystemVersion instance indicates that we are running under Windows 2008 or a greater version
    /// </summary>
    /// <param name="vers">The <see cref="OperatingSystemVersion"/> instance to use as input</param>
    /// <returns>True if the OS is Windows Server 2008 or later, otherwise false</returns>
    public static bool IsWindows2008orUP(this OperatingSystemVersion vers)
    {
      // Only Major is tested, so Vista and every later client edition also return true, not just
      // servers.
      return (vers.Major >= 6);
    }

    /// <summary>
    /// Check if an OperatingSystemVersion instance indicates that we are running under Windows 7, Windows Server 2008 R2, 
    /// or a greater version
    /// </summary>
    /// <param name="vers">The <see cref="OperatingSystemVersion"/> instance to use as input</param>
    /// <returns>True if the OS is Windows 7, Windows Serer 2008 R2, or later, otherwise false</returns>
    public static bool IsWindows7orUP(this OperatingSystemVersion vers)
    {
      // The IsWindows7 term is already covered by the 6.x clause. For example, 10.0 passes through
      // Major >= 7, 6.1 passes through the last clause, and 6.0 fails.
      return (IsWindows7(vers) || vers.Major >= 7 || (vers.Major == 6 && vers.Minor >= 1));
    }

    /// <summary>
    /// Check if an OperatingSystemVersion instance indicates that we are running under Windows 8, Windows Server 2012, 
    /// or a greater version
    /// </summary>
    /// <param name="vers">The <see cref="OperatingSystemVersion"/> instance to use as input</param>
    /// <returns>True if the OS is Windows 8, Windows Serer 2012, or later, otherwise false</returns>
    public static bool IsWindows8orUP(this OperatingSystemVersion vers)
    {
      // Example: 6.2 and 6.3 pass through the last clause, 10.0 passes through Major >= 7, and 6.1
      // fails.
      return (IsWindows8(vers) || vers.Major >= 7 || (vers.Major == 6 && vers.Minor >= 2));
    }

    /// <summary>
    /// Check if an OperatingSystemVersion instance indicates that we are running under Windows 8.1, Windows Server 2012 R2, 
    /// or a greater version
    /// </summary>
    /// <param name="vers">The <see cref="OperatingSystemVersion"/> instance to use as input</param>
    /// <returns>True if the OS is Windows 8.1, Windows Serer 2012 R2, or later, otherwise false</returns>
    public static bool IsWindows81orUP(this OperatingSystemVersion vers)
    {
      // This uses a Version comparison instead of Major and Minor. A Version built from "6.3" has
      // undefined Build and Revision, so 6.3 with any build number compares as at least equal.
      return (vers.Version >= new Version("6.3"));
    }
  }
}
