// Stand-in for MHLab.Patch.Core (the patcher library): size formatting and path helpers.
using System.Globalization;
using System.IO;

namespace MHLab.Patch.Core.Utilities
{
    public static class FormatUtility
    {
        static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };

        public static string FormatSizeDecimal(long bytes, int decimals)
        {
            double size = bytes;
            int unit = 0;
            while (size >= 1000 && unit < Units.Length - 1)
            {
                size /= 1000;
                unit++;
            }
            return size.ToString("F" + decimals, CultureInfo.InvariantCulture) + " " + Units[unit];
        }
    }
}

namespace MHLab.Patch.Core.IO
{
    public static class PathsManager
    {
        public static string Combine(params string[] paths) => FilesManager.SanitizePath(Path.Combine(paths));
    }

    public static class FilesManager
    {
        public static string SanitizePath(string path) => path.Replace('\\', '/');
    }
}
