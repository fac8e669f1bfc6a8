/*
 * Codes for built-in Windows service accounts, with None as zero.
 */
namespace Helpers.Extensions
{
	public enum SystemAccount
	{
		None = 0x0,
		LocalService = 0x1,
		NetworkService = 0x2,
		System = 0x3,
	}
}
