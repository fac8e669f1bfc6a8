/*
 * Sequential codes classifying a service failure: unknown cause, start or stop timeout, or a
 * missing service.
 */
namespace Helpers.Extensions
{
	public enum ServiceExceptionType
	{
		None = 0x0,
		Unknown = 0x1,
		StartServiceTimedOut = 0x2,
		StopServiceTimedOut = 0x3,
		ServiceNotFound = 0x4,
	}
}
