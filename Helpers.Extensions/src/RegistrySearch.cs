/*
 * Plain codes for which registry views to search and in what order.
 */
namespace Helpers.Extensions
{
	public enum RegistrySearch
	{
		None = 0x0,
		Default = 0x1,
		OnlyX86 = 0x2,
		OnlyX64 = 0x3,
		X64BeforeX86 = 0x5,
		X86BeforeX64 = 0x6,
	}
}
