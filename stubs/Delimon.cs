// Stand-in for Delimon.Win32.IO: a Windows file API over System.IO. A '\' in a path is taken as
// a separator and mapped to the platform's before every disk access.
using System;
using System.Linq;

namespace Delimon.Win32.IO
{
    public enum FileMode
    {
        Create = System.IO.FileMode.Create
    }

    public enum FileAccess
    {
        Write = System.IO.FileAccess.Write
    }

    public static class File
    {
        public static bool Exists(string path)
        {
            return System.IO.File.Exists(Path.ToLocal(path));
        }

        public static void Delete(string path)
        {
            System.IO.File.Delete(Path.ToLocal(path));
        }

        public static System.IO.FileStream Open(string path, FileMode mode, FileAccess access)
        {
            return new System.IO.FileStream(Path.ToLocal(path), (System.IO.FileMode)mode, (System.IO.FileAccess)access);
        }
    }

    public static class Directory
    {
        public static bool Exists(string path)
        {
            return System.IO.Directory.Exists(Path.ToLocal(path));
        }

        public static void Delete(string path, bool recursive)
        {
            System.IO.Directory.Delete(Path.ToLocal(path), recursive);
        }

        public static void CreateDirectory(string path)
        {
            System.IO.Directory.CreateDirectory(Path.ToLocal(path));
        }

        // The names keep the caller's folder string, joined with '\'.
        public static string[] GetFiles(string folder, string pattern)
        {
            return System.IO.Directory.GetFiles(Path.ToLocal(folder), pattern)
                .Select(f => folder + "\\" + System.IO.Path.GetFileName(f))
                .OrderBy(f => f, StringComparer.Ordinal)
                .ToArray();
        }
    }

    public static class Path
    {
        // Cuts at the last '\' or '/'; a root ("/") keeps its separator, and null means no parent.
        public static string GetDirectoryName(string path)
        {
            int cut = path == null ? -1 : path.LastIndexOfAny(new[] { '\\', '/' });
            if (cut < 0 || path.Length == 1)
                return null;
            return path.Substring(0, Math.Max(cut, 1));
        }

        internal static string ToLocal(string path)
        {
            return path == null ? null : path.Replace('\\', System.IO.Path.DirectorySeparatorChar);
        }
    }
}
