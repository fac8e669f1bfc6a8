/*
 * Bit flags for file deletion: each member holds its own bit, and None is zero.
 */
using System;

namespace Helpers.Extensions
{
    [Flags]
    public enum FileDeleteOptions
    {
        None = 0x0,
        AllFiles = 0x1,
        ReplaceAttributes = 0x2,
        RootFilesOnly = 0x4,
        IgnoreExceptions = 0x8,
        KillProcesses = 0x10,
    }
}
