/*
 * A four-byte native string value whose destroy and copy operations pass raw pointers on to native
 * helpers in Module1.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size=4), DebugInfoInPDB, MiscellaneousBits(64), NativeCppClass]
internal struct SString
{
	[SpecialName]
	public unsafe static void Destroy(SString* str)
	{
		Module1.acj(str);
	}

	[SpecialName]
	public unsafe static void Copy(SString* str, SString* source)
	{
		Module1.abx(str, source);
	}
}
