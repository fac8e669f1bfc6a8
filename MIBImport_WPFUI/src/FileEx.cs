using System.IO;

namespace MIBImport_WPFUI
{
    public static class FileEx
    {
        /// <summary>
        /// Copies the file and gives the copy the attributes, so a read-only source still leaves
        /// a copy that can be replaced later.
        /// </summary>
        public static void Copy(string strSourceFile, string strDestinationFile, bool boolOverwrite, FileAttributes objAttributes)
        {
            File.Copy(strSourceFile, strDestinationFile, boolOverwrite);
            File.SetAttributes(strDestinationFile, objAttributes);
        }
    }
}
