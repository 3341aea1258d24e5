/*
 * Normalises path separators to the one for the current platform. DirSpliter picks it on first
 * read: '/' on Unix and MacOSX, '\\' elsewhere. At the same time it narrows sDirSpliterRegex to
 * match the other separator. Each path helper runs its result through that regex.
 */
using System.IO;
using System.Text.RegularExpressions;

namespace AlsaVik
{
    public class xSystem
    {
        public static string DirSpliter
        {
            get
            {
                if (sDirSpliter == null)
                {
                    if (System.Environment.OSVersion.Platform == System.PlatformID.Unix ||
                        System.Environment.OSVersion.Platform == System.PlatformID.MacOSX)
                    {
                        sDirSpliter = "/";
                        sDirSpliterRegex = new Regex(@"\\");
                    }
                    else
                    {
                        sDirSpliter = "\\";
                        sDirSpliterRegex = new Regex("/");
                    }
                }

                return sDirSpliter;
            }
        }

        static string sDirSpliter = null;
        /// <summary>
        /// Before DirSpliter is first read, this matches both separators. The first GetPathName
        /// call reads this field before the getter replaces it, and the result is the same: on Unix
        /// "a\\b/c" becomes "a/b/c".
        /// </summary>
        static Regex sDirSpliterRegex = new Regex(@"/|\\");

        public static string GetPathName(string PathName)
        {
            return sDirSpliterRegex.Replace(PathName, xSystem.DirSpliter);
        }

        public static string GetCurrentDirectory()
        {
            return sDirSpliterRegex.Replace(Directory.GetCurrentDirectory(), xSystem.DirSpliter);
        }

        public static string GetFullPath(string PathName)
        {
            return sDirSpliterRegex.Replace(Path.GetFullPath(PathName), xSystem.DirSpliter);
        }

        public static string GetDirectoryName(string PathName)
        {
            // Path.GetDirectoryName returns null for a root path, and so does this.
            string DirectoryName = Path.GetDirectoryName(PathName);
            return DirectoryName == null ? null : sDirSpliterRegex.Replace(DirectoryName, xSystem.DirSpliter);
        }
    }
}
