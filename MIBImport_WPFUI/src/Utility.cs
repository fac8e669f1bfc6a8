using System;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using DataProvider;
using Microsoft.Win32;

namespace MIBImport_WPFUI
{
    /// <summary>
    /// One line of the program's log.
    /// </summary>
    public class LogItem
    {
        public string LogEntry { get; set; }
    }

    /// <summary>
    /// Logging, help and database helpers that the views share. It uses no WPF type, so it runs
    /// wherever the views' logic does.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// The log that App.Log shows; lock it to change it from a worker thread.
        /// </summary>
        public static readonly ObservableCollection<LogItem> LogEntries = new ObservableCollection<LogItem>();

        /// <summary>
        /// MibImportlog.txt in the working directory, the file MainWindow deletes at start.
        /// </summary>
        public static string LogFilePath
        {
            get { return Path.Combine(Directory.GetCurrentDirectory(), "MibImportlog.txt"); }
        }

        public static void LogProgress(string strMessage)
        {
            WriteLog(strMessage);
        }

        public static void LogException(Exception objException)
        {
            WriteLog("Error: " + objException.Message);
        }

        private static void WriteLog(string strMessage)
        {
            string strEntry = DateTime.Now.ToString("G", CultureInfo.CurrentCulture) + " : " + strMessage;
            lock (LogEntries)
            {
                LogEntries.Add(new LogItem { LogEntry = strEntry });
                File.AppendAllText(LogFilePath, strEntry + Environment.NewLine);
            }
        }

        /// <summary>
        /// Copies the log file where the user picks; false when the user cancels.
        /// </summary>
        public static bool ExportLogs()
        {
            using (var dlg = new System.Windows.Forms.SaveFileDialog())
            {
                dlg.FileName = Path.GetFileName(LogFilePath);
                dlg.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return false;
                }
                lock (LogEntries)
                {
                    if (File.Exists(LogFilePath))
                        File.Copy(LogFilePath, dlg.FileName, true);
                    else
                        File.WriteAllText(dlg.FileName, "");
                }
                return true;
            }
        }

        /// <summary>
        /// The program that opens http links, from the registry; Explorer where none is set.
        /// </summary>
        public static string GetDefaultBrowser()
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command"))
            {
                string strCommand = key == null ? null : key.GetValue(null) as string;
                if (string.IsNullOrEmpty(strCommand))
                {
                    return "explorer.exe";
                }
                if (strCommand.StartsWith("\""))
                {
                    return strCommand.Substring(1, strCommand.IndexOf('"', 1) - 1);
                }
                return strCommand.Split(' ')[0];
            }
        }

        /// <summary>
        /// The help page of the topic in the language, or in English where the language has none,
        /// as a URI path with its spaces escaped, so that "file:///" and it are one argument.
        /// An empty topic gives the help's start page.
        /// </summary>
        public static string GetHelpFilePath(string strLanguage, string strTopic)
        {
            string strHelpFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help");
            string strPage = (string.IsNullOrEmpty(strTopic) ? "index" : strTopic) + ".htm";
            string strPath = Path.Combine(strHelpFolder, strLanguage, strPage);
            return new Uri(File.Exists(strPath) ? strPath : Path.Combine(strHelpFolder, "en", strPage)).AbsolutePath;
        }

        public static void LaunchHelp(string strTopic)
        {
            string strLanguage = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            Process.Start(GetDefaultBrowser(), "file:///" + GetHelpFilePath(strLanguage, strTopic));
        }

        /// <summary>
        /// Runs the batch on a pooled connection and gives the connection back.
        /// </summary>
        public static void RunSQLCommand(string strSQL)
        {
            SqlConnection objConnection = ConnectionPool.Checkout();
            try
            {
                using (SqlCommand objCommand = new SqlCommand(strSQL, objConnection))
                {
                    objCommand.ExecuteNonQuery();
                }
            }
            finally
            {
                ConnectionPool.Checkin(objConnection);
            }
        }
    }
}
