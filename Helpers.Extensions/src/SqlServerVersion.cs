/*
 * Ranks SQL Server releases and service packs. Each release starts a higher block of numbers, so
 * later versions compare greater.
 */
namespace Helpers.Extensions
{
	public enum SqlServerVersion
	{
		None = 0x0,

		// SQL Server 2005
		V2005 = 0xA,
		V2005ServicePack1 = 0xB,
		V2005ServicePack2 = 0xC,
		V2005ServicePack3 = 0xD,
		V2005ServicePack4 = 0xE,

		// SQL Server 2008
		V2008 = 0x14,
		V2008ServicePack1 = 0x15,
		V2008ServicePack2 = 0x16,

		// SQL Server 2008 R2
		V2008R2 = 0x1F,
		V2008R2ServicePack1 = 0x20,
	}
}
