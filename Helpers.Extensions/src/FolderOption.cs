/*
 * Plain codes naming a folder action or state, with None as zero.
 */
namespace Helpers.Extensions
{
	public enum FolderOption
	{
		None = 0x0,
		Create = 0x1,
		Deleted = 0x2,
		Empty = 0x3,
	}
}
