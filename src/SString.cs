using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

/// <summary>
/// Four-byte sequential layout; only pointers to it cross into native code.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=4), DebugInfoInPDB, MiscellaneousBits(64), NativeCppClass]
internal struct SString
{
	[SpecialName]
	public unsafe static void ado(SString* p0)
	{
		// Single-pointer helper, forwarded unchanged to Module1.
		Module1.acj(p0);
	}

	[SpecialName]
	public unsafe static void adn(SString* p0, SString* p1)
	{
		Module1.abx(p0, p1);
	}
}
