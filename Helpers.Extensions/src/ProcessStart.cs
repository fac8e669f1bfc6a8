/*
 * Runs an external program to completion, records how it ended, and describes progress messages
 * for work over files. ProcessStart.Run clears earlier results, starts the program with redirected
 * output from a given working folder, and waits up to a time limit; on timeout it kills the
 * process tree through ProcessHelper.KillTree. Callers then read the outcome from its properties.
 * Progress holds an optionally formatted message, and FileProgress adds a file position and name
 * to its text.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Helpers.Extensions
{
    using System.Security;

    public class ProcessStart
    {
        /// <summary>
        /// Gets the arguments which were used to initiate the process.
        /// </summary>
        public string Arguments
        {
            get { return _arguments; }
        }

        /// <summary>
        /// Gets the error message returned by the process if <see cref="ErrorType" /> is
        /// <see cref="ProcessErrorType.ErrorMessageReturned" />.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
        }

        /// <summary>
        /// Gets a value indicating what happened when the process was started.
        /// </summary>
        public ProcessErrorType ErrorType
        {
            get { return _errorType; }
        }

        /// <summary>
        /// Gets the exception, if any, which was thrown while waiting for the process to complete.
        /// </summary>
        public Exception Exception
        {
            get { return _exception; }
        }

        /// <summary>
        /// Gets the file which was used to initiate the process.
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
        }

        /// <summary>
        /// Gets the return code, if any, from the process.
        /// </summary>
        public int? ReturnCode
        {
            get { return _returnCode; }
        }

        /// <summary>
        /// Clears every result so one instance can run several programs in turn without an earlier
        /// run's exit code or error carrying into the next.
        /// </summary>
        private void Reset()
        {
            _arguments = null;
            _filePath = null;
            _exception = null;
            _errorMessage = null;
            _returnCode = null;
            _errorType = ProcessErrorType.None;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SecurityCritical]
        public void Run(
            string filePath,
            string arguments,
            string workingFolder,
            int secondsBeforeProcessTermination)
        {
            Reset();

            _filePath = filePath;
            _arguments = arguments;

            // The limit is at least ten seconds: 3 becomes 10, that is 10000 milliseconds.
            secondsBeforeProcessTermination = Math.Max(secondsBeforeProcessTermination, 10);

            int milliseconds = 0;

            // This sits outside the try below. A limit above 2,147,483 seconds makes the
            // multiplication throw OverflowException to the caller instead of setting
            // ExceptionThrown.
            checked
            {
                milliseconds = secondsBeforeProcessTermination * 1000;
            }

            try
            {
                // Only a null or empty path is reported as FileNotFound. A path that does not
                // exist fails in Start and ends in the catch as ExceptionThrown.
                if (string.IsNullOrEmpty(filePath))
                {
                    _errorType = ProcessErrorType.FileNotFound;
                    return;
                }

                using (var process = new Process())
                {
                    var processStartInfo = new ProcessStartInfo();
                    processStartInfo.FileName = filePath;
                    processStartInfo.CreateNoWindow = true;
                    processStartInfo.UseShellExecute = false;
                    processStartInfo.RedirectStandardOutput = true;
                    processStartInfo.RedirectStandardError = true;
                    processStartInfo.Verb = "runas";
                    processStartInfo.Arguments = arguments;

                    var standardErrorOutputBuilder = new StringBuilder();
                    // Standard error lines arrive on a background thread. Lines rejected by the
                    // IsNullOrEmpty check are dropped and the rest are joined with CRLF, so "a"
                    // then "b" gives "a\r\nb".
                    process.ErrorDataReceived += delegate(object sender, DataReceivedEventArgs e)
                    {
                        if (e.Data.IsNullOrEmpty())
                        {
                            return;
                        }

                        standardErrorOutputBuilder.Append(
                            (standardErrorOutputBuilder.Length > 0 ? "\r\n" : "") + e.Data);
                    };

                    // The child gets no WorkingDirectory of its own, so it starts in the
                    // process-wide current directory. That directory is switched for the launch
                    // and put back in the finally block, even when the wait times out.
                    string currentFolder = Environment.CurrentDirectory;
                    Environment.CurrentDirectory = workingFolder;

                    try
                    {
                        process.StartInfo = processStartInfo;
                        process.Start();

                        process.BeginErrorReadLine();
                        // Standard output is read and dropped, so a child that writes much never
                        // blocks on a full pipe.
                        process.BeginOutputReadLine();

                        // On timeout the tree is killed and the method returns with ReturnCode
                        // left null and no error message collected.
                        if (!process.WaitForExit(milliseconds))
                        {
                            ProcessHelper.KillTree(process);
                            _errorType = ProcessErrorType.InactiveProcessTerminated;
                            return;
                        }

                        // The parameterless wait also blocks until the asynchronous readers have
                        // drained, so the collected standard error is complete before it is read
                        // below.
                        process.WaitForExit();
                    }
                    finally
                    {
                        Environment.CurrentDirectory = currentFolder;
                    }

                    // ExitCode is read only after the process has exited normally within the
                    // limit.
                    int returnCode = process.ExitCode;
                    _returnCode = returnCode;

                    string errorOutput = standardErrorOutputBuilder.ToString();

                    // Any standard error text marks the run as ErrorMessageReturned, even with
                    // exit code 0. ReturnCode is still kept, so callers may check both.
                    if (errorOutput.IsNotNullOrEmpty())
                    {
                        _errorType = ProcessErrorType.ErrorMessageReturned;
                        _errorMessage = errorOutput;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures starting or waiting on the program are recorded rather than thrown; the
                // caller tells them apart through ErrorType and Exception.
                _errorType = ProcessErrorType.ExceptionThrown;
                _exception = ex;
            }
        }

        private string _arguments;
        private string _errorMessage;
        private ProcessErrorType _errorType;
        private Exception _exception;
        private string _filePath;
        private int? _returnCode;
    }

    /// <summary>
    /// Holds a status message. ToString falls back to the type name when no message was set.
    /// </summary>
    public class Progress
    {
        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        public Progress()
        {
        }

        public Progress(
            string message)
        {
            _message = message;
        }

        public Progress(
            string message,
            params object[] args)
            : this(message, System.Globalization.CultureInfo.CurrentUICulture, args)
        {
        }

        /// <summary>
        /// Only this path validates: a null or empty message throws ArgumentNullException, whereas
        /// the single-string constructor accepts anything. Placeholders are filled only when
        /// arguments are given, so new Progress("{0} done", 5) yields "5 done", while a message
        /// with braces and no arguments is kept verbatim.
        /// </summary>
        public Progress(
            string message,
            System.Globalization.CultureInfo cultureInfo,
            params object[] args)
        {
            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentNullException("message");
            }

            if (args != null && args.Length > 0)
            {
                message = string.Format(cultureInfo, message, args);
            }

            _message = message;
        }

        public override string ToString()
        {
            return _message ?? base.ToString();
        }

        private string _message;
    }

    /// <summary>
    /// Adds a file position and name, which ToString joins with the base message.
    /// </summary>
    public class FileProgress : Progress
    {
        /// <summary>
        /// Gets or sets the index of the file.
        /// </summary>
        /// <value>The index of the file.</value>
        public int? FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// Gets or sets the total files.
        /// </summary>
        /// <value>The total files.</value>
        public int? TotalFiles
        {
            get { return _totalFiles; }
            set { _totalFiles = value; }
        }

        public FileProgress()
            : base()
        {
        }

        public FileProgress(
            string message)
            : base(message)
        {
        }

        /// <summary>
        /// Each part appears only when present, joined by a space or ": ". Message "Copying", index
        /// 3 of 12 and name "a.txt" give "Copying (03 of 12): a.txt". With 150 files the numbers
        /// pad to three digits, as "(003 of 150)". The position shows only when both index and
        /// total are set.
        /// </summary>
        public override string ToString()
        {
            string message = Message;

            bool hasFileName = !string.IsNullOrEmpty(_fileName);
            bool hasFileIndexAndTotal = _fileIndex != null && _totalFiles != null;
            bool hasMessage = !string.IsNullOrEmpty(message);

            var builder = new StringBuilder();

            if (hasMessage)
            {
                builder.Append(message);
            }

            if (hasFileIndexAndTotal)
            {
                if (builder.Length > 0)
                    builder.Append(" ");

                builder.AppendFormat(
                    System.Globalization.CultureInfo.CurrentUICulture,
                    _totalFiles < 100 ? "({0:00} of {1:00})" : "({0:000} of {1:000})",
                    _fileIndex,
                    _totalFiles);
            }

            if (hasFileName)
            {
                if (builder.Length > 0)
                    builder.Append(": ");

                builder.Append(_fileName);
            }

            return builder.ToString();
        }

        private int? _fileIndex;
        private string _fileName;
        private int? _totalFiles;
    }
}
