// Stand-in for ZetaLongPaths: long-path helpers, which System.IO covers on .NET 10.
namespace ZetaLongPaths
{
    public static class ZlpPathHelper
    {
        public static string GetFullPath(string path)
        {
            return System.IO.Path.GetFullPath(path);
        }
    }
}
