/*
 * Exercises Module1's functions that work on host memory, building that memory by hand. Block
 * gives zeroed unmanaged bytes, and Text builds a string buffer behind its header. Tables are
 * 20-byte blocks that InitTable prepares, with the capacity at byte 0, the count at byte 8 and the
 * data pointer at byte 12. The libc imports open a real FILE and find the host library's
 * session_flag by dlopen and dlsym.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

/// <summary>
/// The functions that work on the host's memory, laid out here as the host lays it.
/// </summary>
public unsafe class NativeTests
{
	[DllImport("libc")]
	static extern IntPtr fopen(string path, string mode);

	[DllImport("libc")]
	static extern int fputs(string text, IntPtr file);

	[DllImport("libc")]
	static extern IntPtr dlopen(string path, int mode);

	[DllImport("libc")]
	static extern IntPtr dlsym(IntPtr library, string name);

	static byte* Block(int size)
	{
		// AllocHGlobal does not clear memory, so each byte is zeroed; the tests rely on fields
		// they never set, such as byte 16 of the options block, reading as zero.
		byte* block = (byte*)Marshal.AllocHGlobal(size);
		for (int i = 0; i < size; i++)
		{
			block[i] = 0;
		}
		return block;
	}

	static dr* Table(int size, int increment)
	{
		// Size and increment set the capacity that the first GrowTable gives and the rule for
		// later growth.
		return (dr*)Module1.InitTable((dd*)Block(20), size, increment);
	}

	static void** Data(void* table)
	{
		return *(void***)((byte*)table + 12);
	}

	[Fact]
	public void RectanglesCountBothEdgesAndTakeSwappedCorners()
	{
		int* rect = stackalloc int[] { 0, 30, -15, 5 };
		// Width and height count both edges: |0 - (-15)| + 1 = 16 and |30 - 5| + 1 = 26.
		Assert.Equal(16, Module1.GetRectWidth((SSymRect*)rect));
		Assert.Equal(26, Module1.GetRectHeight((SSymRect*)rect));
		int* center = stackalloc int[2];
		Module1.GetRectCenter((SSymRect*)rect, (SSymPoint*)center);
		// Each sum is halved with truncation toward zero: -15 / 2 gives -7 and 35 / 2 gives 17.
		Assert.Equal(-7, center[0]);
		Assert.Equal(17, center[1]);
		Assert.Equal(-15, Module1.GetRectMinX((SSymRect*)rect));
		Assert.Equal(0, Module1.GetRectMaxX((SSymRect*)rect));
		Assert.Equal(5, Module1.GetRectMinY((SSymRect*)rect));
		Assert.Equal(30, Module1.GetRectMaxY((SSymRect*)rect));
		int* inside = stackalloc int[] { -15, 30 };
		int* outside = stackalloc int[] { 1, 10 };
		// Edges count as inside, so the corner (-15, 30) is contained; (1, 10) lies right of x 0.
		Assert.True(Module1.ContainsPoint(null, (SSymPoint*)inside, (SSymRect*)rect));
		Assert.False(Module1.ContainsPoint(null, (SSymPoint*)outside, (SSymRect*)rect));
	}

	[Fact]
	public void PointListsAddReadAndCopy()
	{
		SSymListPt* list = (SSymListPt*)Table(1, 1);
		SSymPoint point;
		// InitPoint returns the point it fills, so it goes straight to AddPoint, which returns the
		// new index from 0. Reusing the same point for both calls shows that the list keeps its
		// own copy.
		Assert.Equal(0, Module1.AddPoint(list, Module1.InitPoint(&point, 3, 4)));
		Assert.Equal(1, Module1.AddPoint(list, Module1.InitPoint(&point, 5, 6)));
		Assert.Equal(6, *((int*)Module1.GetPointAt(list, 1) + 1));
		SSymListPt* copy = (SSymListPt*)Table(1, 1);
		Module1.AssignPointList(copy, list);
		Assert.Equal(2, *((int*)copy + 2));
		Assert.Equal(3, *(int*)Module1.GetPointAt(copy, 0));
	}

	static int Grown(int size, int increment)
	{
		dr* table = Table(size, increment);
		Module1.GrowTable(table);
		Module1.GrowTable(table);
		// Returns the capacity at byte 0 after two growths: the initial size, then one growth
		// step.
		return *(int*)table;
	}

	static int Ratio(short numerator, short denominator)
	{
		// The numerator goes in the low 16 bits and the denominator in the high 16. 10 with -3/-2
		// grows to 15, a ratio of 1 still grows 15 to 16, and an increment of 0 grows 5 to 6.
		return (ushort)numerator | (denominator << 16);
	}

	[Fact]
	public void TablesGrowFromTheirInitialSize()
	{
		dr* table = Table(4, 2);
		Module1.GrowTable(table);
		// The first growth only allocates the initial capacity, 4, without enlarging it.
		Assert.Equal(4, *(int*)table);
		Assert.True(Data(table) != null);
		Data(table)[0] = table;
		*((int*)table + 2) = 1;
		Module1.DestroyTable((dd*)table);
		Assert.Equal(0, *((int*)table + 2));
	}

	[Fact]
	public void TablesGrowByTheirIncrementOrTheirRatio()
	{
		Assert.Equal(18, Grown(16, 2));
		Assert.Equal(21, Grown(17, 2));
		Assert.Equal(15, Grown(10, Ratio(-3, -2)));
		Assert.Equal(5, Grown(3, Ratio(-3, -2)));
		Assert.Equal(16, Grown(15, Ratio(-1, -1)));
		Assert.Equal(6, Grown(5, 0));
	}

	[Fact]
	public void SymbolsAreFoundInTheLayoutTableAndBagsCopy()
	{
		byte* layout = Block(104);
		// The symbol table sits inside the settings block at byte 24; HasSymbol finds a pointer
		// only if it is among that table's entries.
		dr* symbols = (dr*)Module1.InitTable((dd*)(layout + 24), 2, 2);
		Module1.GrowTable(symbols);
		Data(symbols)[0] = layout;
		*((int*)symbols + 2) = 1;
		Assert.True(Module1.HasSymbol((SSymYAutoLayout*)layout, (ISSymbol*)layout));
		Assert.False(Module1.HasSymbol((SSymYAutoLayout*)layout, (ISSymbol*)symbols));
		di* bag = (di*)Table(1, 1);
		// AssignBag gives the bag the source table's count and entries; DestroyBag then leaves the
		// count zero.
		Module1.AssignBag(bag, (di*)symbols);
		Assert.Equal(1, *((int*)bag + 2));
		Assert.True(Data(bag)[0] == layout);
		Module1.DestroyBag(bag);
		Assert.Equal(0, *((int*)bag + 2));
	}

	[Fact]
	public void EntriesCopyTheirKeyAndPayload()
	{
		byte* from = (byte*)Module1.AllocSymbolEntry(null);
		byte* to = (byte*)Module1.AllocSymbolEntry(null);
		for (int i = 0; i < 32; i++)
		{
			from[i] = (byte)(i + 1);
		}
		// All 32 bytes are copied, so byte 31 gets 32. The call with a null destination must
		// return without throwing.
		Module1.CopySymbolEntry(null, to, from);
		Module1.CopySymbolEntry(null, null, from);
		Assert.Equal(32, to[31]);
		// An entry hashes to its own address as an int, so two entries with equal contents hash
		// apart.
		Assert.Equal((int)to, Module1.HashSymbolEntry(null, to));
		Module1.FreeSymbolEntry(null, to);
		from = (byte*)Module1.AllocPointerEntry(null);
		to = (byte*)Module1.AllocLinkEntry(null);
		*(int*)from = 7;
		Module1.CopyPointerEntry(null, to, from);
		Module1.CopyPointerEntry(null, null, from);
		Assert.Equal(7, *(int*)to);
		*(int*)from = 9;
		Module1.CopyLinkEntry(null, to, from);
		Assert.Equal(9, *(int*)to);
		Assert.Equal((int)to, Module1.HashLinkEntry(null, to));
	}

	[Fact]
	public void VariantAndTableEntriesCopyDeeplyAndDestroyTheirPayload()
	{
		byte* from = (byte*)Module1.AllocVariantEntry(null);
		byte* to = (byte*)Module1.AllocVariantEntry(null);
		*(int*)from = 5;
		*(int*)(from + 4) = 2;
		*(IntPtr*)(from + 12) = Marshal.StringToHGlobalUni("text");
		// The copy gets a new UTF-16 buffer with the same text, not the source's pointer.
		// Destroying the copy zeroes its int at byte 4 and leaves the source's text readable.
		Module1.CopyVariantEntry(null, to, from);
		Assert.Equal(5, *(int*)to);
		Assert.NotEqual(*(IntPtr*)(from + 12), *(IntPtr*)(to + 12));
		Assert.Equal("text", Marshal.PtrToStringUni(*(IntPtr*)(to + 12)));
		Module1.DestroyVariantEntry(null, to);
		Assert.Equal(0, *(int*)(to + 4));
		Assert.Equal("text", Marshal.PtrToStringUni(*(IntPtr*)(from + 12)));
		from = (byte*)Module1.AllocTableEntry(null);
		to = (byte*)Module1.AllocTableEntry(null);
		// A table entry holds a table at byte 4. Copying gives the destination its own data array
		// with the same entries, and destroying the copy leaves the source's count at 1.
		dr* table = (dr*)Module1.InitTable((dd*)(from + 4), 2, 2);
		Module1.GrowTable(table);
		Data(table)[0] = from;
		*((int*)table + 2) = 1;
		Module1.CopyTableEntry(null, to, from);
		Assert.True(Data(to + 4)[0] == from);
		Assert.True(Data(to + 4) != Data(table));
		Module1.DestroyTableEntry(null, to);
		Assert.Equal(0, *((int*)(to + 4) + 2));
		Assert.Equal(1, *((int*)table + 2));
	}

	/// <summary>
	/// A string buffer: a 16-byte header, then the characters.
	/// </summary>
	static char* Text(string text, int allocated, int references)
	{
		// Room for allocated + 1 characters keeps a zero after the text, which new string(char*)
		// needs to stop; the header's first int stays zero.
		int* header = (int*)Block(16 + (allocated + 1) * 2);
		header[1] = text.Length;
		header[2] = allocated;
		header[3] = references;
		char* characters = (char*)(header + 4);
		for (int i = 0; i < text.Length; i++)
		{
			characters[i] = text[i];
		}
		return characters;
	}

	static int Allocated(string text, int allocated, int needed)
	{
		char* buffer = Text(text, allocated, 1);
		Module1.EnsureStringCapacity((ATL.dl*)&buffer, needed);
		// The size is read from the header of whatever buffer the variable holds afterwards,
		// because EnsureStringCapacity may replace it.
		return *((int*)buffer - 2);
	}

	[Fact]
	public void StringsGrowByDoublingOrBy1024()
	{
		// 100 doubles to 200, and 2000 grows by 1024 to 3024. When that is still short the needed
		// size is used, so 10 becomes 50, and a size that already fits stays.
		Assert.Equal(200, Allocated("", 100, 150));
		Assert.Equal(3024, Allocated("", 2000, 2100));
		Assert.Equal(50, Allocated("", 10, 50));
		Assert.Equal(10, Allocated("", 10, 5));
	}

	[Fact]
	public void SharedStringsAreForkedAtTheirLengthAndCopiesShareTheBuffer()
	{
		char* shared = Text("shared", 8, 2);
		char* buffer = shared;
		// A buffer with two references is not changed in place. A new one sized to the text's
		// length, 6, replaces it even though only 3 was asked, and the old buffer drops to one
		// reference.
		Module1.EnsureStringCapacity((ATL.dl*)&buffer, 3);
		Assert.True(buffer != shared);
		Assert.Equal("shared", new string(buffer));
		Assert.Equal(6, *((int*)buffer - 2));
		Assert.Equal(1, *((int*)shared - 1));
		char* copy;
		// Copy shares the buffer and raises its count to 2; Destroy lowers it back to 1.
		SString.Copy((SString*)&copy, (SString*)&buffer);
		Assert.True(copy == buffer);
		Assert.Equal(2, *((int*)buffer - 1));
		SString.Destroy((SString*)&copy);
		Assert.Equal(1, *((int*)buffer - 1));
	}

	[Fact]
	public void ErrorsCarryTheirMessage()
	{
		Assert.Throws<OutOfMemoryException>(() => Module1.ThrowOutOfMemory());
		byte* exception = Block(16);
		*(IntPtr*)(exception + 4) = (IntPtr)Text("failed", 6, 1);
		Assert.Equal("failed", new string(Module1.GetExceptionMessage((SException*)exception)));
	}

	[Fact]
	public void TheCloneOptionIsKeptInTheByteThatByte16Selects()
	{
		byte* options = Block(20);
		Module1.SetCloneOption((SSymAutoLayoutParam.SOptions*)options, true);
		Assert.Equal(1, options[0]);
		Assert.True(Module1.GetCloneOption((SSymAutoLayoutParam.SOptions*)options));
		options[16] = 1;
		Assert.False(Module1.GetCloneOption((SSymAutoLayoutParam.SOptions*)options));
		Module1.SetCloneOption((SSymAutoLayoutParam.SOptions*)options, true);
		Assert.Equal(1, options[1]);
	}

	[Fact]
	public void SessionsAreRestoredAndDumpFilesClosed()
	{
		// The host library is loaded from beside the module's assembly, so the test reads the same
		// session_flag that RestoreSession writes.
		IntPtr library = dlopen(Path.Combine(Path.GetDirectoryName(typeof(Module1).Assembly.Location), "libsymhost.so"), 2);
		int* session = (int*)dlsym(library, "session_flag");
		byte switcher = 1;
		Module1.RestoreSession((SSymSessionSwitcher*)&switcher);
		Assert.Equal(1, *session);
		switcher = 0;
		Module1.RestoreSession((SSymSessionSwitcher*)&switcher);
		Assert.Equal(0, *session);
		string path = Path.GetTempFileName();
		IntPtr file = fopen(path, "w");
		fputs("dump", file);
		// DestroyDumpFile takes the FILE pointer's address and zeroes it; the text written before
		// it is in the file afterwards.
		Module1.DestroyDumpFile((SSymAutoLayoutDumpFile*)&file);
		Assert.Equal(IntPtr.Zero, file);
		Assert.Equal("dump", File.ReadAllText(path));
		File.Delete(path);
	}
}
