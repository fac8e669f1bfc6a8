using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace MIBImport_WPFUI
{
    /// <summary>
    /// The program's entry points into the native MIB parser, whose imports stand in
    /// MIBImportUsingNetSNMPLibrary.
    /// </summary>
    static class NativeInterface
    {
        /// <summary>
        /// The module header "NAME DEFINITIONS ::= BEGIN".
        /// </summary>
        private static readonly Regex ModuleHeader = new Regex(@"([A-Za-z][A-Za-z0-9-]*)\s+DEFINITIONS\s*::=\s*BEGIN");

        /// <summary>
        /// Parses the file and returns the parser's XML result.
        /// </summary>
        public static string ValidateMIBFile(string strFilePath)
        {
            return Marshal.PtrToStringUni(MIBImportUsingNetSNMPLibrary.ValidateMIBFileContents(strFilePath));
        }

        /// <summary>
        /// The name of the module that the MIB file defines; throws when the file defines none.
        /// </summary>
        public static string GetModuleName(string strFilePath)
        {
            string strText = Regex.Replace(File.ReadAllText(strFilePath), "--.*", "");
            Match objMatch = ModuleHeader.Match(strText);
            if (!objMatch.Success)
            {
                throw new InvalidDataException(strFilePath + " defines no MIB module.");
            }
            return objMatch.Groups[1].Value;
        }

        public static string GetReferenceMIBDir()
        {
            return Marshal.PtrToStringAnsi(MIBImportUsingNetSNMPLibrary.GetReferenceMIBDir());
        }

        public static void AddReferenceMIBDir(string strMibDirPath)
        {
            MIBImportUsingNetSNMPLibrary.AddReferenceMIBDir(strMibDirPath);
        }

        public static void SetReferenceMIBDir(string strMibDirPath)
        {
            MIBImportUsingNetSNMPLibrary.SetReferenceMIBDir(strMibDirPath);
        }

        public static bool InitializeNetSNMPRelatedData()
        {
            return MIBImportUsingNetSNMPLibrary.InitializeNetSNMPRelatedData();
        }
    }
}
