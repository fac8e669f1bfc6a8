/*
 * Names kinds of display values, such as colors, descriptions, file and image names, tooltips and
 * display text. The numbers run in sequence from None at zero and are not flags.
 */
using System.Diagnostics.CodeAnalysis;

namespace Helpers.Extensions
{
	public enum DataValueType
	{
		None = 0x0,
		BackColor = 0x1,
		Description = 0x2,
		ForeColor = 0x3,
		FullName = 0x4,
		NameForDisplay = 0x5,
		ImageName = 0x6,
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "x")]
		ImageName16x16 = 0x7,
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "x")]
		ImageName32x32 = 0x8,
		LinkedFile = 0x9,
		Tooltip = 0xA,
		ValueForDisplay = 0xB,
	}
}
