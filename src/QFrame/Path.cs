using UnityEngine;

namespace QFrame
{
    public static class Path
    {
        public static string GetFileName(string path, bool withoutExtension)
        {
            return withoutExtension ? System.IO.Path.GetFileNameWithoutExtension(path) : System.IO.Path.GetFileName(path);
        }

        /// <summary>
        /// Where the shell downloads files: the remote folder of the sandbox.
        /// </summary>
        public static string GetRemotePath(string path)
        {
            return System.IO.Path.Combine(Application.persistentDataPath, "remote", path);
        }
    }
}
