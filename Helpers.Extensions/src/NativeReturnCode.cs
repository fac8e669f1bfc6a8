/*
 * Names results of native calls; its only member, NoErrors, is zero.
 */
namespace Helpers.Extensions
{
	public enum NativeReturnCode
	{
		NoErrors = 0x0,
	}
}
