/*
 * Combinable load flags: None is zero and each other member holds its own bit.
 */
using System;

namespace Helpers.Extensions
{
	[Flags]
	public enum LoadEnumOptions
	{
		None = 0x0,
		AddNew = 0x2,
		AddOrUpdate = 0x4,
		AddOrUpdateByName = 0x8,
		AddOrUpdateById = 0x10,
	}
}
