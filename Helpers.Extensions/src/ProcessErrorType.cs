/*
 * Sequential codes for how running a process failed, with None meaning no error.
 */
namespace Helpers.Extensions
{
    public enum ProcessErrorType
    {
        None = 0x0,
        ErrorMessageReturned = 0x1,
        ExceptionThrown = 0x2,
        FileNotFound = 0x3,
        InactiveProcessTerminated = 0x4,
    }
}
