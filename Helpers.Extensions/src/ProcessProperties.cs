/*
 * Holds process details in a mutable struct with public fields: exit status, the PebBaseAddress
 * value, affinity mask, base priority and two process ids. Both ids are UInt32, which is not
 * CLS-compliant, so the struct is marked CLSCompliant(false). The suppressions only silence
 * analyzer warnings. Because Equals is not overridden, copies compare through the default
 * value-type Equals.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Helpers.Extensions
{
	[CLSCompliant(false)]
	[SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
	public struct ProcessProperties
	{
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		public int ExitStatus;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Peb")]
		public int PebBaseAddress;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		public int AffinityMask;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		public int BasePriority;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		public UInt32 UniqueProcessId;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		public UInt32 InheritedFromUniqueProcessId;
	}
}
