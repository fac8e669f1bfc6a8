/*
 * Numbered codes selecting a logon provider, with Default as zero.
 */
namespace Helpers.Extensions
{
	public enum LogOnProvider
	{
		Default = 0x0,
		WinNT35 = 0x1,
		WinNT40 = 0x2,
		WinNT50 = 0x3,
	}
}
