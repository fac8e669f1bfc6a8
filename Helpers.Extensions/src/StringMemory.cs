/*
 * Passes text between processes through a named memory-mapped file guarded by a named mutex, with
 * a handshake for one record at a time. A writer stores a record of the <Message> marker, a
 * tick-based id, the text and an end flag, then polls until a reader overwrites the start with
 * </Message> and the same id. The reader thread polls every 5 ms, appends each chunk to a buffer
 * and, once the end flag is set, hands the whole message to the handler on its own thread. Text
 * longer than MaxLength is sent as consecutive chunks, each acknowledged before the next.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;

namespace Helpers.Extensions
{
    public class StringMemory : IDisposable
    {
        bool _isDisposed;
        MemoryMappedFile _memoryMappedFile;
        string _mutexName;
        string _name;
        int _maxLength;

        /// <summary>
        /// Static, so it serialises Write calls across every instance in this process, not just one
        /// object.
        /// </summary>
        private static object _lockForWrite = new object();

        public bool IsDisposed { get { return _isDisposed; } }
        public bool IsReadAsyncEnabled { get { return _isReadAsyncEnabled; } set { _isReadAsyncEnabled = value; } }
        public string Name { get { return _name; } }
        public int MaxLength { get { return _maxLength; } }

        public StringMemory(string name, int maxLength) : this(name, maxLength, false) { }

        /// <summary>
        /// Dispose sets this to false; the reader loop checks it before each poll, so clearing it
        /// stops the thread after its current pass.
        /// </summary>
        bool _isReadAsyncEnabled = true;
        public StringMemory(string name, int maxLength, bool isGlobal)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullOrEmptyException("name");
            if (maxLength < 2)
                throw new ArgumentOutOfRangeException("maxLength", "The minimum amount of memory that can be allocated is 2.");
            // Prefixing Global\ places the map and mutex in the Windows global namespace, visible
            // to other sessions; for example Chat becomes Global\Chat and the mutex
            // Global\ChatMutex, while a name already prefixed is left alone.
            if (isGlobal && !name.StartsWith("Global\\", StringComparison.OrdinalIgnoreCase))
                name = "Global\\" + name;

            _name = name;

            _mutexName = name + "Mutex";
            _maxLength = maxLength;
            // For example, maxLength 100 gives a 340-byte map. The extra 40 bytes hold the record
            // header, id and flag.
            var capacity = 40 + maxLength * 3; // maxLength * 3 = the most UTF-8 bytes that BinaryWriter writes per character
            bool mutexCreated;
            var worldSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            var mutexSecurity = new MutexSecurity();
            mutexSecurity.AddAccessRule(new MutexAccessRule(worldSid, MutexRights.FullControl, AccessControlType.Allow));
            // The mutex grants full control to everyone so processes under other accounts can open
            // it; here it is only created or opened and is disposed once the map exists, without
            // being waited on.
            using (new Mutex(false, _mutexName, out mutexCreated, mutexSecurity))
            {
                // CreateOrOpen lets the first process create the map and later ones attach to the
                // same name.
                _memoryMappedFile = MemoryMappedFile.CreateOrOpen(name, capacity, MemoryMappedFileAccess.ReadWrite);
            }
        }

        public void Dispose()
        {
            if (_isDisposed) return;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs once: the flag guards repeat calls, the reader loop is told to stop, and the map is
        /// released and nulled.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed) return;
            _isDisposed = true;

            if (disposing)
            {
                _isReadAsyncEnabled = false;
                if (_memoryMappedFile != null)
                {
                    _memoryMappedFile.Dispose();
                    _memoryMappedFile = null;
                }
            }
        }

        public void ReadAsync(Action<string, StringMemory> messageHandler)
        {
            ReadAsync(messageHandler, null);
        }

        public void ReadAsync(Action<string, StringMemory> messageHandler, StringMemory responseStringMemory)
        {
            if (messageHandler == null)
                throw new ArgumentNullException("messageHandler");

            // One dedicated thread holds the mutex handle for its whole life; each iteration
            // waits, checks the record and releases in the finally, and exceptions from a pass are
            // swallowed so polling continues.
            new Thread(() =>
            {
                using (var mutex = GetMutexSafely("ReadAsync(...)"))
                {
                    var messageBuilder = new StringBuilder();

                    while (_isReadAsyncEnabled)
                    {
                        try
                        {
                            ReadAsync(messageHandler, responseStringMemory, mutex, messageBuilder);
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            mutex.ReleaseMutex();
                        }

                        Thread.Sleep(5);
                    }
                }
            }) { Name = "StringMemory.ReadAsync" }.Start();
        }

        private void ReadAsync(Action<string, StringMemory> messageHandler, StringMemory responseStringMemory, Mutex mutex, StringBuilder messageBuilder)
        {
            MutexWaitOneSafely(mutex, -1, "ReadAsync(...)");

            using (var viewStream = _memoryMappedFile.CreateViewStream())
            {
                // A view shorter than the marker's UTF-16 byte count, 18 bytes, cannot hold a
                // record, so nothing is read.
                if (viewStream.Length < Encoding.Unicode.GetByteCount("<Message>"))
                {
                    return;
                }

                viewStream.Seek(0, SeekOrigin.Begin);
                var binaryReader = new BinaryReader(viewStream);
                var prefixText = binaryReader.ReadString();

                // Any other prefix, including an acknowledgement the writer has not yet collected,
                // leaves the map untouched for this pass.
                if (!prefixText.Equals("<Message>", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                var messageId = binaryReader.ReadInt64();
                // Chunks accumulate across passes in the shared builder until a record with the
                // end flag arrives.
                messageBuilder.Append(binaryReader.ReadString());
                var isEndOfMessage = binaryReader.ReadBoolean();

                if (isEndOfMessage)
                {
                    // The handler runs on a new thread with its own string, so the builder can be
                    // cleared and polling resumes without waiting for the handler.
                    var message = messageBuilder.ToString();
                    (new Thread(() => messageHandler(message, responseStringMemory)) { Name = "StringMemory -> MessageHandlerThread" }).Start();
                    messageBuilder.Clear();
                }

                // Overwriting the start with </Message> and the received id is the acknowledgement
                // that Write polls for; it also stops the same record being read twice.
                var binaryWriter = new BinaryWriter(viewStream);
                binaryWriter.Seek(0, SeekOrigin.Begin);
                binaryWriter.Write("</Message>");
                binaryWriter.Write(messageId);
                binaryWriter.Flush();
            }
        }

        /// <summary>
        /// Opens or creates the named mutex with full access for everyone, retrying every 100 ms if
        /// an AbandonedMutexException is thrown; the caller owns and disposes the returned handle.
        /// </summary>
        private Mutex GetMutexSafely(string sourceName)
        {
            while (true)
            {
                try
                {
                    bool mutexCreated;
                    var worldSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    var mutexSecurity = new MutexSecurity();
                    mutexSecurity.AddAccessRule(new MutexAccessRule(worldSid, MutexRights.FullControl, AccessControlType.Allow));
                    var mutex = new Mutex(false, _mutexName, out mutexCreated, mutexSecurity);
                    return mutex;
                }
                catch (AbandonedMutexException)
                {
                }

                Thread.Sleep(100); // give the "other thread" up to 100 milliseconds to release the mutex
            }
        }

        private static void MutexWaitOneSafely(Mutex mutex, int millisecondsTimeout, string sourceName)
        {
            while (true)
            {
                try
                {
                    mutex.WaitOne(millisecondsTimeout);
                    return;
                }
                catch (AbandonedMutexException)
                {
                    // The wait that reports the abandoned mutex has already taken it; waiting
                    // again would take it twice while the caller releases it once.
                    return;
                }

                Thread.Sleep(100); // give the "other thread" up to 100 milliseconds to release the mutex
            }
        }

        public void Write(string text)
        {
            Write(text, null);
        }

        public void Write(string text, TimeSpan? timeout)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            lock (_lockForWrite) // does a lock help at all?  Since using timeouts may be a test to see that no messages are written while the "server" is down, the next time it comes up, old stale messages would not be there but we would still need the ability to send new messages.  Also this would prevent communication between the DEV and other branch servers from communicating since only one could read at a time

            using (var mutex = GetMutexSafely("Write(...)"))
            {
                // Length counts UTF-16 chars; with MaxLength 100, 250 chars are sent as chunks of
                // 100, 100 and 50, and only the last is flagged as the end.
                var textLength = text.Length;
                if (textLength <= _maxLength)
                {
                    Write(text, timeout, mutex, true);
                }
                else
                {
                    var index = 0;
                    while (index < textLength)
                    {
                        var isEndOfMessage = (textLength - index) <= _maxLength;
                        var chunkLength = Math.Min(textLength - index, _maxLength);
                        // A surrogate pair is not split between two chunks.
                        if (!isEndOfMessage && char.IsHighSurrogate(text[index + chunkLength - 1]))
                            chunkLength--;
                        // After the trim above, a high surrogate at offset 99 of a 100-char chunk
                        // shortens that chunk to 99 chars and starts the next chunk with it.
                        var chunk = text.Substring(index, chunkLength);
                        // Each chunk call blocks until acknowledged or timed out, so a timeout
                        // leaves the remaining chunks unsent and the exception reaches the caller.
                        Write(chunk, timeout, mutex, isEndOfMessage);
                        index = index + chunkLength;
                    }
                }
            }
        }

        private void Write(string text, TimeSpan? timeout, Mutex mutex, bool isEndOfMessage)
        {
            // The id is the current local tick count; the reader echoes it back, so a mismatch
            // shows that the acknowledgement belongs to another record.
            var messageId = DateTime.Now.Ticks;

            try
            {
                MutexWaitOneSafely(mutex, -1, "Write(...)");

                using (var viewStream = _memoryMappedFile.CreateViewStream())
                {
                    viewStream.Seek(0, SeekOrigin.Begin);
                    var binaryWriter = new BinaryWriter(viewStream);
                    binaryWriter.Write("<Message>");
                    binaryWriter.Write(messageId);
                    binaryWriter.Write(text);
                    binaryWriter.Write(isEndOfMessage);
                    binaryWriter.Flush();
                }
            }
            finally
            {
                // The mutex is released before waiting so the reader can take it and write the
                // acknowledgement.
                mutex.ReleaseMutex();
            }

            DateTime? startTimeoutTime;
            // With no timeout there is no deadline and the poll below runs until acknowledged;
            // otherwise the deadline is now plus the timeout, so 2 seconds gives about twenty
            // polls 100 ms apart.
            if (timeout == null)
                startTimeoutTime = null;
            else
            {
                var processingStartTime = DateTime.Now;
                var timeoutDuration = timeout;
                if (timeoutDuration == null)
                    startTimeoutTime = null;
                else
                    startTimeoutTime = processingStartTime + timeoutDuration.Value;
            }

            // ReSharper disable AssignNullToNotNullAttribute
            while (timeout == null || DateTime.Now < startTimeoutTime.Value)
            {
            // ReSharper restore AssignNullToNotNullAttribute
                try
                {
                    MutexWaitOneSafely(mutex, -1, "Write(...)");

                    using (var viewStream = _memoryMappedFile.CreateViewStream())
                    {
                        if (viewStream.Length >= Encoding.Unicode.GetByteCount("</Message>"))
                        {
                            viewStream.Seek(0, SeekOrigin.Begin);
                            var binaryReader = new BinaryReader(viewStream);
                            var prefixText = binaryReader.ReadString();

                            if (prefixText.Equals("</Message>", StringComparison.OrdinalIgnoreCase))
                            {
                                // An acknowledgement with a different id throws
                                // StringMemoryException instead of waiting for the right one.
                                if (messageId != binaryReader.ReadInt64()) throw new StringMemoryException("The message confirmation returned the wrong message Id.");

                                return;
                            }
                        }
                    }
                }
                finally
                {
                    mutex.ReleaseMutex();
                }

                Thread.Sleep(100);
            }

            throw new TimeoutException("Unable to confirm that the memory message was sent before the timeout expired.");
        }
    }
}
