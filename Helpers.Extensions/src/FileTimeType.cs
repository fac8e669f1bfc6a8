/*
 * Chooses which file timestamp to use: last access or last write.
 */
namespace Helpers.Extensions
{
	public enum FileTimeType
	{
		Null = 0x0,
		LastAccess = 0x1,
		LastWrite = 0x2,
	}
}
