/*
 * Reports whether a file exists at path, via File.Exists.
 */
using System.IO;

namespace Utils
{
    public static class FileUtility
    {
        public static bool Exists(string path)
        {
            return File.Exists(path);
        }
    }
}
