// Stand-in for Microsoft.WindowsAPICodePack.Shell (Windows libraries): there are none on this
// machine, so IsPlatformSupported is false and the other members are never reached.
using System;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public struct IconReference
    {
        public IconReference(string moduleName, int resourceId)
        {
            ModuleName = moduleName;
            ResourceId = resourceId;
        }

        public string ModuleName { get; private set; }
        public int ResourceId { get; private set; }
    }

    public class ShellLibrary : IDisposable
    {
        /// <summary>
        /// This is always false here, unlike the Code Pack, where the value depends on the running
        /// system.
        /// </summary>
        public static bool IsPlatformSupported
        {
            get { return false; }
        }

        public ShellLibrary(string libraryName, bool overwrite)
        {
            throw new PlatformNotSupportedException();
        }

        public static ShellLibrary Load(string libraryName, bool isReadOnly)
        {
            throw new PlatformNotSupportedException();
        }

        public string DefaultSaveFolder { get; set; }
        public IconReference IconResourceId { get; set; }

        public void Add(string folderPath)
        {
            throw new PlatformNotSupportedException();
        }

        public bool Remove(string folderPath)
        {
            throw new PlatformNotSupportedException();
        }

        public void Dispose()
        {
        }
    }
}
