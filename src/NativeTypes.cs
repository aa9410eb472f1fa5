/*
 * Declares the host's native types as fieldless blocks of a fixed byte size. Managed code only
 * sizes them, allocates them or passes pointers to them, and reaches every field by byte offset.
 * The 104-byte settings block gets the style at byte 48, the placement code at 52, the spacing at
 * 80 and one-byte flags at 100 and 101 from Program and the tests, all inside that size. Only
 * Progress.State and __enative_startup_state have members; Module1's startup records each stage's
 * progress with them.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// The host's native types: only pointers to them cross into native code, which reads them by the
// offsets that Module1 uses. Where native code keeps a pointer, there is room for 8 bytes.

[StructLayout(LayoutKind.Sequential, Size=104), NativeCppClass]
internal struct SSymYAutoLayout
{
}

/// <summary>
/// Four ints holding two corners in either order: the ints at bytes 0 and 8 are x values and those
/// at 4 and 12 are y values, so {0, 30, -15, 5} spans x -15..0 and y 5..30.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=16), NativeCppClass]
internal struct SSymRect
{
}

/// <summary>
/// Two ints, x then y; ToLayoutPoint turns {7, 9} into (7, -9).
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
internal struct SSymPoint
{
}

/// <summary>
/// InitTable prepares it like any other table; AddPoint stores points in its data array and raises
/// the count at byte 8.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=20), NativeCppClass]
internal struct SSymListPt
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct SSymLineStyle
{
	internal enum LineStyle
	{
	}
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct SSymAutoLayoutStyle
{
	internal enum Style
	{
	}
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct SSymAutoLayoutParam
{
	/// <summary>
	/// The clone option is read and written at byte 0 while byte 16 is zero, and at byte 1 once
	/// byte 16 is nonzero.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size=20), NativeCppClass]
	internal struct SOptions
	{
	}
}

/// <summary>
/// The tests pass a single byte here, and the host's session flag takes its value.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct SSymSessionSwitcher
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct SSymSelfLinkLayout
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct SSymMatrix
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct S2DMatrix
{
}

/// <summary>
/// Holds a C FILE pointer first; DestroyDumpFile leaves that pointer zero.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
internal struct SSymAutoLayoutDumpFile
{
}

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
internal struct SDumpFile
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct SDump
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct SProfilerHelper
{
}

[StructLayout(LayoutKind.Sequential, Size=16), NativeCppClass]
internal struct SRepVariant
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct SRepObjIteratorBase
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct ISRepObject
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct ISSymbol
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct ISSymLinkable
{
}

/// <summary>
/// GetExceptionMessage returns the character pointer kept at byte 4.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=12), NativeCppClass]
internal struct SException
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct SECOMException
{
}

[StructLayout(LayoutKind.Sequential, Size=20), NativeCppClass]
internal struct __STableDumb
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct __STree
{
	[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
	internal struct Entry
	{
	}
}

[StructLayout(LayoutKind.Sequential, Size=20), NativeCppClass]
internal struct dd
{
}

[StructLayout(LayoutKind.Sequential, Size=20), NativeCppClass]
internal struct dr
{
	[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
	internal struct iterator
	{
	}
}

[StructLayout(LayoutKind.Sequential, Size=20), NativeCppClass]
internal struct di
{
	[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
	internal struct iterator
	{
	}

	[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
	internal struct const_iterator
	{
	}
}

[StructLayout(LayoutKind.Sequential, Size=20), NativeCppClass]
internal struct du
{
	[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
	internal struct iterator
	{
	}
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct de
{
}

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
internal struct dg
{
}

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
internal struct dh
{
}

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
internal struct dq
{
}

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
internal struct dt
{
}

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
internal struct dx
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct ea
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct eb
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct ec
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct ed
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct q
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct _s__ThrowInfo
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct _RTL_CRITICAL_SECTION
{
}

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct _EXCEPTION_POINTERS
{
}

namespace ATL
{
	[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
	internal struct dl
	{
	}

	/// <summary>
	/// The header before a string's characters: the length at byte 4, the allocated size in
	/// characters at byte 8 and the reference count at byte 12.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size=16), NativeCppClass]
	internal struct CStringData
	{
	}
}

namespace ModuleStartup
{
	[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
	internal struct Progress
	{
		/// <summary>
		/// NotStarted is 0, so a stage field that was never set reads as not started; a stage left
		/// at Started marks where loading stopped.
		/// </summary>
		internal enum State
		{
			NotStarted,
			Started,
			Finished
		}
	}

	[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
	internal struct ac
	{
	}

	[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
	internal struct LanguageSupport
	{
	}

	internal class ThisModule
	{
	}
}

internal enum __enative_startup_state
{
	__uninitialized,
	__initializing,
	__initialized
}
