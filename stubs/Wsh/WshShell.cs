// Stand-in for the Windows Script Host shell object (IWshRuntimeLibrary.WshShell): CreateShortcut without the Windows shell.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary {
    public class WshShell {
        /// <summary>
        /// A shortcut object for the .lnk file at PathLink. When that file exists, its target is
        /// read from the link's LinkInfo (local base path or network share, plus the common path
        /// suffix); else the target starts empty. Changes stay in memory.
        /// </summary>
        public object CreateShortcut(string PathLink) {
            var full = Path.GetFullPath(PathLink);
            return new Shortcut(full, File.Exists(full) ? ReadTarget(File.ReadAllBytes(full)) : "");
        }

        private static string ReadTarget(byte[] lnk) {
            const int HasLinkTargetIdList = 0x1, HasLinkInfo = 0x2;
            const int VolumeIdAndLocalBasePath = 0x1, CommonNetworkRelativeLinkAndPathSuffix = 0x2;
            var flags = BitConverter.ToInt32(lnk, 0x14);
            // The link's fixed header is 0x4C bytes; a target ID list, when present, follows it
            // with its own two-byte size.
            var info = 0x4C + ((flags & HasLinkTargetIdList) != 0 ? 2 + BitConverter.ToUInt16(lnk, 0x4C) : 0);
            if ((flags & HasLinkInfo) == 0) {
                return "";
            }
            var infoFlags = BitConverter.ToInt32(lnk, info + 8);
            var suffix = Text(lnk, info + BitConverter.ToInt32(lnk, info + 24));
            if ((infoFlags & VolumeIdAndLocalBasePath) != 0) {
                return Text(lnk, info + BitConverter.ToInt32(lnk, info + 16)) + suffix;
            }
            if ((infoFlags & CommonNetworkRelativeLinkAndPathSuffix) != 0) {
                var net = info + BitConverter.ToInt32(lnk, info + 20);
                return Text(lnk, net + BitConverter.ToInt32(lnk, net + 8)) + "\\" + suffix;
            }
            return "";
        }

        /// <summary>A zero-terminated string in the system code page.</summary>
        private static string Text(byte[] b, int at) {
            var end = Array.IndexOf(b, (byte)0, at);
            return Encoding.Default.GetString(b, at, end - at);
        }

        private class Shortcut : IWshShortcut {
            public Shortcut(string fullName, string targetPath) {
                FullName = fullName;
                TargetPath = targetPath;
            }

            public string FullName { get; }
            public string TargetPath { get; set; }
        }
    }
}
