/*
 * Tracks load and unload of a mixed native and managed module, declares imports from the native
 * symhost library and libc, and reads native structures at fixed byte offsets. LoadModule
 * increments domainCount before it calls InitializeModule; on failure it undoes that count through
 * CleanupAfterFailedLoad and rethrows with the text held in a GCHandle slot, which
 * SetHandleMessage overwrites at each stage. DomainUnload and CleanupAfterFailedLoad share the
 * domainCount counter, and only the call that brings it to zero runs UninitializeProcess. The
 * remaining helpers treat rectangles, points, tables, bags and hash entries as raw int slots.
 * CreateLayouter picks and configures a layouter object from fields of an SSymYAutoLayout block.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

internal unsafe partial class Module1
{
	/// <summary>
	/// Set to 1 through Interlocked.Exchange in DomainUnload, so the unload body runs at most once
	/// until ResetExitCallbackRan puts it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int exitCallbackRan;

	[FixedAddressValueType]
	internal static ModuleStartup.Progress.State processStartupState;

	[FixedAddressValueType]
	internal static bool initialized;

	[FixedAddressValueType]
	internal static ModuleStartup.Progress.State nativeStartupState;

	/// <summary>
	/// DomainUnload does nothing while this is zero; ResetAppDomainInitialized clears it.
	/// </summary>
	[FixedAddressValueType]
	internal static int appDomainInitialized;

	[FixedAddressValueType]
	internal static ModuleStartup.Progress.State vtableStartupState;

	[FixedAddressValueType]
	internal static ModuleStartup.Progress.State moduleStartupState;

	/// <summary>
	/// Set to 32 by _initatexit_app_domain, which fills the 128-byte block at four bytes per entry.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	[FixedAddressValueType]
	internal static ModuleStartup.ac lockSlot;

	// The exit lists hold encoded function pointers as void*: Mono cannot load a pointer to a
	// function pointer type.
	[FixedAddressValueType]
	internal static void** __onexitbegin_app_domain;

	/// <summary>
	/// Starts equal to __onexitbegin_app_domain, so a list whose begin equals its end has no
	/// entries.
	/// </summary>
	[FixedAddressValueType]
	internal static void** __onexitend_app_domain;

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void* _getFiberPtrId();

	/// <summary>
	/// Each extern marked with DllImport binds to an export of symhost, or of libc for malloc and
	/// free, with the stated calling convention. ThisCall imports take the native object pointer as
	/// their first parameter.
	/// </summary>
	[DllImport("symhost", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _amsg_exit(int p0);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void __security_init_cookie();

	[DllImport("symhost", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void Sleep(uint p0);

	/// <summary>
	/// LoadModule uses this to report a failed load, with the handle slot's current message and the
	/// original exception as the inner exception.
	/// </summary>
	public static void ThrowModuleLoadException(string message, Exception innerException)
	{
		throw new Exception(message, innerException);
	}

	/// <summary>
	/// This is an overload of the managed method above with a different signature; its string is
	/// marshalled as an ANSI char pointer.
	/// </summary>
	[DllImport("symhost", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowModuleLoadException([MarshalAs(UnmanagedType.LPStr)] string p0);

	[DllImport("symhost", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void abt();

	/// <summary>
	/// cleanupException becomes the first entry of InnerExceptions and loadException the second.
	/// </summary>
	public static void ThrowCleanupException(Exception loadException, Exception cleanupException)
	{
		// The cleanup failure is passed on together with the original load failure.
		throw new AggregateException(cleanupException, loadException);
	}

	/// <summary>
	/// DomainUnload can therefore be raised twice for one domain. Its exchange on exitCallbackRan
	/// keeps the body from running a second time.
	/// </summary>
	public static void SubscribeToUnload(EventHandler handler)
	{
		// The default domain never unloads, so the handler also runs at process exit.
		AppDomain.CurrentDomain.DomainUnload += handler;
		AppDomain.CurrentDomain.ProcessExit += handler;
	}

	[DllImport("symhost", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _cexit();

	[DllImport("symhost", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void terminate();

	[DllImport("symhost", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void* _encode_pointer(void* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void* _decode_pointer(void* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void* _encoded_null();

	[DllImport("symhost", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	/// <summary>
	/// The abx overloads here and below bind to three separate exports: abx_default, abx by its own
	/// name, and abx_chars. Because of this, the C# overloads can share one name.
	/// </summary>
	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, EntryPoint = "abx_default", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern SString* abx(SString* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern SString* aby(SString* p0, char* p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern char* abz(SString* p0);

	/// <summary>
	/// U1 marshals the native one-byte bool, so only the low byte of the result is read.
	/// </summary>
	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern bool aca(SString* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern SString* acb(SString* p0, SString* p1, SString* p2);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int acc(__STableDumb* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void* acd(__STableDumb* p0, int p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern bool ace(__STree* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern bool acf(__STree* p0, int p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void* acg(__STree* p0, int p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern __STree.Entry* ach(__STree* p0);

	/// <summary>
	/// RestoreSession passes the first byte of a switcher here as this one-byte bool.
	/// </summary>
	[DllImport("symhost", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void aci([MarshalAs(UnmanagedType.U1)] bool p0);

	[DllImport("symhost", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern SSymRect* Union(SSymRect* p0, SSymRect* p1, SSymRect* p2);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern SString* abx(SString* p0, SString* p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, EntryPoint = "abx_chars", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern SString* abx(SString* p0, char* p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void acj(SString* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ack(__STree* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern __STree* acl(__STree* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void acm(__STree* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern bool acn(__STree* p0, int p1, void** p2);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern __STree.Entry* aco(__STree* p0, __STree.Entry* p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern SRepVariant* acp(SRepVariant* p0, SRepVariant* p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void acq(SRepVariant* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern char* acr(SECOMException* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void acs(SException* p0, sbyte* p1, sbyte* p2, uint p3);

	[DllImport("symhost", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int memcpy_s(void* p0, uint p1, void* p2, uint p3);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void act(SDumpFile* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void delete(void* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern SSymPoint* acu(SSymRect* p0, SSymPoint* p1, int p2);

	/// <summary>
	/// The four rr overloads bind to rr, rr_chars, rr_double and rr_int. Each one takes a different
	/// value type for the same SDump.
	/// </summary>
	[DllImport("symhost", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern SDump* rr(SDump* p0, SString* p1);

	[DllImport("symhost", CallingConvention = CallingConvention.StdCall, EntryPoint = "rr_chars", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern SDump* rr(SDump* p0, char* p1);

	[DllImport("symhost", CallingConvention = CallingConvention.StdCall, EntryPoint = "rr_double", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern SDump* rr(SDump* p0, double p1);

	[DllImport("symhost", CallingConvention = CallingConvention.StdCall, EntryPoint = "rr_int", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern SDump* rr(SDump* p0, int p1);

	[DllImport("symhost", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void acv(void* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern S2DMatrix* acw(S2DMatrix* p0, S2DMatrix* p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, EntryPoint = "acw_default", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern S2DMatrix* acw(S2DMatrix* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern SProfilerHelper* acx(SProfilerHelper* p0, char* p1, [MarshalAs(UnmanagedType.U1)] bool p2);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void acy(SProfilerHelper* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern SSymPoint* acz(SSymMatrix* p0, SSymPoint* p1, SSymPoint* p2);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ada(SSymMatrix* p0, SSymRect* p1, SSymRect* p2);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void adb(SSymMatrix* p0, int p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void adc(SSymMatrix* p0, int p1);

	[DllImport("symhost", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int MulDiv(int p0, int p1, int p2);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ade(__STableDumb* p0);

	/// <summary>
	/// adf copies from another table, and adf_int takes an int instead. AssignPointList uses the
	/// first form.
	/// </summary>
	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern __STableDumb* adf(__STableDumb* p0, __STableDumb* p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, EntryPoint = "adf_int", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern __STableDumb* adf(__STableDumb* p0, int p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void adg(__STableDumb* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void adh(__STableDumb* p0, int p1, void* p2);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void adi(SRepObjIteratorBase* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void adj(SRepObjIteratorBase* p0, int p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void adk(SRepObjIteratorBase* p0, ISRepObject* p1, int p2);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern SSymAutoLayoutDumpFile* adl(SSymAutoLayoutDumpFile* p0, int p1, SString* p2);

	/// <summary>
	/// The entry allocators call this with fixed sizes of 32, 28, 36 and 20 bytes. The memory comes
	/// back uninitialized, which is why the copy routines write every field they rely on.
	/// </summary>
	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void* malloc(uint p0);

	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void free(void* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int InterlockedDecrement(int* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int memmove_s(void* p0, uint p1, void* p2, uint p3);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern SString* adm(SString* p0, SString* p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern bool zi(dd* p0, ISSymbol* p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void zo(du* p0, du* p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void aap(eb* p0, eb* p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void aaq(dr* p0, dr* p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void aar(dr* p0);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void aaw(du* p0);

	/// <summary>
	/// GrowTable calls abq for the first allocation, passing the initial size and the increment.
	/// Later growth goes through abp with an absolute new size.
	/// </summary>
	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void abq(dr* p0, int nSize, int nInc);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void abp(dr* p0, int nNewSize);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void aam(ATL.dl* p0, int p1);

	[DllImport("symhost", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void aan(ATL.dl* p0, int p1);

	/// <summary>
	/// Throws the exception that a failure code stands for.
	/// </summary>
	internal static void ThrowForHResult(int hr)
	{
		// Codes of zero or above are not failures, so for them the call returns without throwing.
		Marshal.ThrowExceptionForHR(hr);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool CheckNativeLoadReason()
	{
		// Returns true when __native_dllmain_reason is still uint.MaxValue, when
		// __native_vcclrit_reason holds anything other than uint.MaxValue, or when the dllmain
		// reason is neither 0 nor 1. For example, reason 1 with vcclrit at uint.MaxValue gives
		// false, and reason 2 gives true.
		return __native_dllmain_reason == uint.MaxValue || __native_vcclrit_reason != uint.MaxValue || (__native_dllmain_reason != 1u && __native_dllmain_reason != 0u);
	}

	internal static int KeepAliveCookie(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		// The cookie is not read, and the result is always 0.
		return 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInitializationRequired()
	{
		// Initialization is needed when a per-process stage is required but not done yet. It is
		// also needed when a native stage is required, has not run, and __native_startup_state is
		// still __uninitialized. If the native stage is required but the state has moved on, this
		// half is false.
		return (NeedsPerProcessInitialization() && !perProcessInitialized) || (NeedsNativeInitialization() && !nativeInitialized && __native_startup_state == __enative_startup_state.__uninitialized);
	}

	internal static void ResetAppDomainInitialized()
	{
		// Each Reset method puts one fixed-address flag back to its starting value (0, false or
		// NotStarted), so the matching stage is seen as not yet run.
		appDomainInitialized = 0;
	}

	internal static void ResetExitCallbackRan()
	{
		exitCallbackRan = 0;
	}

	internal static void ResetInitialized()
	{
		initialized = false;
	}

	internal static void ResetVtableStartupState()
	{
		vtableStartupState = ModuleStartup.Progress.State.NotStarted;
	}

	internal static void ResetNativeStartupState()
	{
		nativeStartupState = ModuleStartup.Progress.State.NotStarted;
	}

	internal static void ResetModuleStartupState()
	{
		moduleStartupState = ModuleStartup.Progress.State.NotStarted;
	}

	internal static void ResetProcessStartupState()
	{
		processStartupState = ModuleStartup.Progress.State.NotStarted;
	}

	internal static void InitializeDefaultAppDomain(ModuleStartup.LanguageSupport* languageSupport)
	{
		// The message stays in the handle slot until another stage replaces it. If
		// InitializeProcess throws, the catch in LoadModule reports this text through
		// GetHandleMessage.
		SetHandleMessage((q*)languageSupport, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		InitializeProcess();
	}

	[DebuggerStepThrough]
	internal static void RegisterUnloadEvents(ModuleStartup.LanguageSupport* languageSupport)
	{
		// This replaces the message for the registration step only. A failure while subscribing is
		// reported with this text.
		SetHandleMessage((q*)languageSupport, "The C++ module failed to load during registration for the unload events.\n");
		SubscribeToUnload(DomainUnload);
	}

	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	internal static int ExitCallback(void* cookie)
	{
		// The exit callback runs first, and the flags are cleared only after it returns. If it
		// throws, perProcessInitialized and nativeInitialized stay set.
		_exit_callback();
		perProcessInitialized = false;
		// The C runtime exit runs only when ownsNativeStartup is set, and the native startup state is
		// reset so that a later load starts again.
		if (ownsNativeStartup)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			ownsNativeStartup = false;
		}
		nativeInitialized = false;
		return 0;
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	internal static void DomainUnload(object source, EventArgs arguments)
	{
		// Interlocked.Exchange returns the old value. Only the first caller sees 0 and goes on;
		// later calls from DomainUnload or ProcessExit see 1 and return.
		if (appDomainInitialized != 0 && Interlocked.Exchange(ref exitCallbackRan, 1) == 0)
		{
			// Only the last domain to unload, when the counter reaches zero, calls
			// UninitializeProcess.
			bool lastDomain = Interlocked.Decrement(ref domainCount) == 0;
			// The app exit callback runs on every first unload, while process teardown waits for
			// the last domain. With two loaded domains, domainCount goes from 2 to 1 on the first
			// unload with no teardown, then to 0 with teardown.
			_app_exit_callback();
			if (lastDomain)
			{
				UninitializeProcess();
			}
		}
	}

	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void CleanupAfterFailedLoad(ModuleStartup.LanguageSupport* languageSupport, Exception innerException)
	{
		// LoadModule calls this only after its increment of domainCount has happened, so the
		// decrement here never goes below the count that was taken.
		try
		{
			// Same rule as DomainUnload: the counter is undone, and only the last user calls
			// UninitializeProcess.
			bool lastDomain = Interlocked.Decrement(ref domainCount) == 0;
			RunAppExitCallback();
			if (lastDomain)
			{
				UninitializeProcess();
			}
		}
		catch (Exception ex)
		{
			// The cleanup failure replaces the load failure, but both are carried in the
			// AggregateException.
			ThrowCleanupException(innerException, ex);
		}
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal static void LoadModule(ModuleStartup.LanguageSupport* languageSupport)
	{
		// This records whether domainCount was raised, so the catch block knows whether to undo
		// it.
		bool counted = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetHandleMessage((q*)languageSupport, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			// The increment and counted = true sit in a finally block, which a thread abort cannot
			// interrupt. The catch therefore never undoes a count that was not taken, and never
			// misses one that was.
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref domainCount);
				counted = true;
			}
			// A failure here, or anywhere after the message was set, reaches the catch below with
			// counted already true.
			InitializeModule(languageSupport);
		}
		catch (Exception ex)
		{
			if (counted)
			{
				CleanupAfterFailedLoad(languageSupport, ex);
			}
			// The reported text is whichever message was set last in the slot. It begins as the
			// generic load message set above and may be replaced by stages such as
			// InitializeDefaultAppDomain.
			ThrowModuleLoadException(GetHandleMessage((q*)languageSupport), ex);
		}
	}

	internal static ModuleStartup.LanguageSupport* CreateLanguageSupport(ModuleStartup.LanguageSupport* languageSupport)
	{
		// The slot must hold a live handle before LoadModule runs, because SetHandleMessage and
		// GetHandleMessage read the handle from it.
		AllocHandle((q*)languageSupport);
		return languageSupport;
	}

	internal static void DestroyLanguageSupport(ModuleStartup.LanguageSupport* languageSupport)
	{
		FreeHandle((q*)languageSupport);
	}

	[DebuggerStepThrough]
	internal static q* AllocHandle(q* handleSlot)
	{
		// The handle starts with a null target. Its value is stored as a 32-bit int in the first
		// four bytes of the slot, where FreeHandle, SetHandleMessage and GetHandleMessage read it
		// back.
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)handleSlot = (int)intPtr.ToPointer();
		return handleSlot;
	}

	[DebuggerStepThrough]
	internal static void FreeHandle(q* handleSlot)
	{
		IntPtr intPtr = new IntPtr(*(int*)handleSlot);
		GCHandle gCHandle = (GCHandle)intPtr;
		// Zeroing the slot after Free means it no longer names the released handle.
		gCHandle.Free();
		*(int*)handleSlot = 0;
	}

	[DebuggerStepThrough]
	internal static q* SetHandleMessage(q* handleSlot, [MarshalAs(UnmanagedType.LPStr)] string t)
	{
		IntPtr intPtr = new IntPtr(*(int*)handleSlot);
		GCHandle gCHandle = (GCHandle)intPtr;
		// Replacing the target drops the previous string, so only the latest message is kept.
		gCHandle.Target = t;
		return handleSlot;
	}

	internal static string GetHandleMessage(q* handleSlot)
	{
		IntPtr intPtr = new IntPtr(*(int*)handleSlot);
		GCHandle gCHandle = (GCHandle)intPtr;
		// This returns null if no message was set since AllocHandle, because the handle was
		// created with a null target.
		return (string)gCHandle.Target;
	}

	internal static void RegisterAppDomainExit()
	{
		_atexit_m_appdomain(&ResetAppDomainStage);
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnsureInitialized()
	{
		// The lock is created lazily. Checking again after InitializeLock reports whether it could
		// be set up, and callers skip exit-list creation when it could not.
		if (!IsLockInitialized())
		{
			InitializeLock();
		}
		return IsLockInitialized();
	}

	[DebuggerStepThrough]
	internal static int _initatexit_m()
	{
		// This returns 0 and leaves the process exit list unset when the lock could not be
		// initialized. The app-domain version below returns 1 in that case.
		int result = 0;
		if (EnsureInitialized())
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			// The begin pointer is kept in the encoded form returned by _encode_pointer. The end
			// pointer starts equal to it, so the list starts empty with room for 32 four-byte
			// entries.
			__onexitbegin_m = (void**)_encode_pointer(intPtr.ToPointer());
			__onexitend_m = __onexitbegin_m;
			__exit_list_size = 32u;
			result = 1;
		}
		return result;
	}

	[DebuggerStepThrough]
	internal static int _initatexit_app_domain()
	{
		if (EnsureInitialized())
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (void**)_encode_pointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static ValueType GetHandleFromSlot(ModuleStartup.ac* slot)
	{
		// The first four bytes of the slot are read as a handle value. Zero gives null, which is
		// why the return type is ValueType rather than GCHandle; any other value gives a boxed
		// GCHandle.
		uint handle = *(uint*)slot;
		return handle != 0 ? GCHandle.FromIntPtr(new IntPtr(handle)) : null;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetModuleHandle()
	{
		return typeof(ModuleStartup.ThisModule).Module.ModuleHandle;
	}

	[DebuggerStepThrough]
	internal static delegate* <void*> ResolveMethodPointer(delegate* <void*> methodToken)
	{
		ModuleHandle moduleHandle = GetModuleHandle();
		// The numeric value of methodToken is used as a metadata token within this module. The
		// resolved method's function pointer is returned in its place.
		RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
		IntPtr pointer = methodHandle.GetFunctionPointer();
		return (delegate* <void*>)pointer.ToPointer();
	}

	internal static char* GetExceptionMessage(SException* exception)
	{
		// The SString that abz reads starts four bytes into the SException.
		return abz((SString*)((byte*)exception + 4));
	}

	internal static void RegisterProcessExit()
	{
		_atexit_m(&ResetProcessStages);
	}

	/// <summary>
	/// This is the placement delete that the Copy*Entry routines call when a copy fails; it frees
	/// nothing.
	/// </summary>
	internal static void delete(void* pointer, void* place)
	{
	}

	internal static void ClearVariant(SRepVariant* variant)
	{
		// The first int is zeroed after acq returns, so a second ClearVariant passes acq a zeroed
		// variant.
		acq(variant);
		*(int*)variant = 0;
	}

	/// <summary>
	/// Point layout: X is the int at byte 0 and Y the int at byte 4.
	/// </summary>
	internal static SSymPoint* InitPoint(SSymPoint* point, int X, int Y)
	{
		*(int*)point = X;
		*(int*)((byte*)point + 4) = Y;
		return point;
	}

	internal static int GetRectWidth(SSymRect* rect)
	{
		// Rectangle layout, as the Min and Max helpers name it: left at byte 0, top at 4, right at
		// 8, bottom at 12. Width counts both edges, so left 10 and right 4 give |4 - 10| + 1 = 7.
		return Math.Abs(*(int*)((byte*)rect + 8) - *(int*)rect) + 1;
	}

	internal static int GetRectHeight(SSymRect* rect)
	{
		// Height likewise counts both edges and ignores which of top or bottom is larger.
		return Math.Abs(*(int*)((byte*)rect + 4) - *(int*)((byte*)rect + 12)) + 1;
	}

	internal static SSymPoint* GetRectCenter(SSymRect* rect, SSymPoint* center)
	{
		*(int*)center = (*(int*)((byte*)rect + 8) + *(int*)rect) / 2;
		*(int*)((byte*)center + 4) = (*(int*)((byte*)rect + 12) + *(int*)((byte*)rect + 4)) / 2;
		return center;
	}

	/// <summary>
	/// The Min and Max helpers compare the two stored edges, so they work whichever corner order
	/// the rectangle holds.
	/// </summary>
	internal static int GetRectMinX(SSymRect* rect)
	{
		int left = *(int*)rect;
		int right = *(int*)((byte*)rect + 8);
		return (left < right) ? left : right;
	}

	internal static int GetRectMaxY(SSymRect* rect)
	{
		int bottom = *(int*)((byte*)rect + 12);
		int top = *(int*)((byte*)rect + 4);
		return (bottom > top) ? bottom : top;
	}

	internal static int GetRectMaxX(SSymRect* rect)
	{
		int left = *(int*)rect;
		int right = *(int*)((byte*)rect + 8);
		return (left > right) ? left : right;
	}

	internal static int GetRectMinY(SSymRect* rect)
	{
		int bottom = *(int*)((byte*)rect + 12);
		int top = *(int*)((byte*)rect + 4);
		return (bottom < top) ? bottom : top;
	}

	internal static SSymLineStyle* InitLineStyle(SSymLineStyle* lineStyle, SSymLineStyle.LineStyle ls)
	{
		*(int*)lineStyle = (int)ls;
		return lineStyle;
	}

	[SpecialName]
	internal static SSymListPt* AssignPointList(SSymListPt* list, SSymListPt* lstSym)
	{
		// The copy is done by adf on the table view of both lists, and the target is returned so
		// assignments can be chained.
		adf((__STableDumb*)list, (__STableDumb*)lstSym);
		return list;
	}

	internal static int AddPoint(SSymListPt* list, SSymPoint* pt)
	{
		// The current count is passed as the position. The result is the count read after the
		// call, minus one. If the call raises the count from 3 to 4, the result is 3.
		adh((__STableDumb*)list, acc((__STableDumb*)list), pt);
		return acc((__STableDumb*)list) - 1;
	}

	internal static SSymPoint* GetPointAt(SSymListPt* list, int nPos)
	{
		return (SSymPoint*)acd((__STableDumb*)list, nPos);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool GetCloneOption(SSymAutoLayoutParam.SOptions* options)
	{
		// Byte 16 chooses where the flag lives. When byte 16 is non-zero the flag is byte 1,
		// otherwise byte 0. SetCloneOption writes to the same byte this reads.
		return (*((byte*)options + 16) != 0) ? (*((byte*)options + 1) != 0) : (*(byte*)options != 0);
	}

	internal static void SetCloneOption(SSymAutoLayoutParam.SOptions* options, [MarshalAs(UnmanagedType.U1)] bool bClone)
	{
		// Only the chosen byte is written; the other one keeps its value.
		if (*((byte*)options + 16) != 0)
		{
			*((byte*)options + 1) = (bClone ? ((byte)1) : ((byte)0));
		}
		else
		{
			*(byte*)options = (bClone ? ((byte)1) : ((byte)0));
		}
	}

	internal static void RestoreSession(SSymSessionSwitcher* switcher)
	{
		// Any non-zero first byte of the switcher is passed as true.
		aci(*(byte*)switcher != 0);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ContainsPoint(SSymSelfLinkLayout* layout, SSymPoint* pt, SSymRect* rect)
	{
		// The test is inclusive on every edge and does not depend on corner order. With left 10,
		// right 0, top 5 and bottom 20, the point (0, 20) is inside.
		int left = *(int*)rect;
		int right = *(int*)((byte*)rect + 8);
		int maxX = (left > right) ? left : right;
		int x = *(int*)pt;
		if (x <= maxX)
		{
			int minX = (left < right) ? left : right;
			if (x >= minX)
			{
				int bottom = *(int*)((byte*)rect + 12);
				int top = *(int*)((byte*)rect + 4);
				int maxY = (bottom > top) ? bottom : top;
				int y = *(int*)((byte*)pt + 4);
				if (y <= maxY)
				{
					int minY = (bottom < top) ? bottom : top;
					if (y >= minY)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasSymbol(SSymYAutoLayout* layout, ISSymbol* pSym)
	{
		// The table checked by zi starts 24 bytes into the layout block.
		return zi((dd*)((byte*)layout + 24), pSym);
	}

	internal static int GetSymbolKey(SSymYAutoLayout* layout, ISSymbol* pSym)
	{
		// A symbol's key is its address truncated to an int, so the same interface pointer always
		// gives the same key.
		return (int)pSym;
	}

	internal static void DestroyTable(dd* table)
	{
		// The data pointer at byte 12 is freed only when the size at byte 0 is non-zero. Until
		// then byte 12 holds the initial size written by InitTable.
		aar((dr*)table);
		if (*(int*)table != 0)
		{
			free(*(void**)((byte*)table + 12));
		}
	}

	internal static void DestroyDumpFile(SSymAutoLayoutDumpFile* dumpFile)
	{
		act((SDumpFile*)dumpFile);
	}

	internal static h3 ToLayoutPoint(SSymPoint* point)
	{
		// The sign of Y is flipped on the way in, so point (5, 8) becomes (5, -8).
		return new h3(*(int*)point, -(*(int*)((byte*)point + 4)));
	}

	internal static double ToLayoutLength(int nLength)
	{
		// The length is widened to double with no scaling, so 250 becomes 250.0.
		return nLength;
	}

	internal static h3 ToRelative(h3 yptAbsolute, double centerX, double centerY)
	{
		// ToRelative passes the negated center to c, and ToAbsolute passes the center unchanged. A
		// point taken through one and then the other with the same center uses opposite offsets.
		return yptAbsolute.c(0.0 - centerX, 0.0 - centerY);
	}

	internal static h3 ToAbsolute(h3 yptRelative, double centerX, double centerY)
	{
		return yptRelative.c(centerX, centerY);
	}

	internal static void Nop()
	{
	}

	internal static void SResolveAssemblies(int bSet)
	{
		// The handler delegate is created once and cached, and the same instance is added or
		// removed. Non-zero bSet subscribes and zero unsubscribes. Calling with a non-zero value
		// twice subscribes the handler twice.
		AppDomain currentDomain = AppDomain.CurrentDomain;
		if (AssemblyResolve.resolveEventHandler == null)
		{
			AssemblyResolve.resolveEventHandler = AssemblyResolve.AssemblyResolve_Handler;
		}
		if (bSet != 0)
		{
			currentDomain.AssemblyResolve += AssemblyResolve.resolveEventHandler;
		}
		else
		{
			currentDomain.AssemblyResolve -= AssemblyResolve.resolveEventHandler;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool SIsAutoLayoutAvailable()
	{
		// Only true is ever returned. A failure shows up as an exception from constructing either
		// object or loading its type.
		new ld();
		new java.awt.Rectangle();
		return true;
	}

	internal static void DestroyBag(di* bag)
	{
		// This follows the same rule as DestroyTable: the pointer at byte 12 is freed only when
		// the int at byte 0 is non-zero.
		aaw((du*)bag);
		if (*(int*)bag != 0)
		{
			free(*(void**)((byte*)bag + 12));
		}
	}

	internal static h3 ProjectAttachPoint(SSymYAutoLayout* layout, h3 yptAttachRel, h3 yptNeighborAbs, double dCenterX, double dCenterY)
	{
		// The neighbor is shifted by the negated center, the same call ToRelative makes, so both
		// points given to k3 and cz are in one relative frame.
		h3 neighborRel = yptNeighborAbs.c(0.0 - dCenterX, 0.0 - dCenterY);
		k3 direction = new k3(yptAttachRel, neighborRel);
		// If b() of the direction is below 1E-08, the original attach point is returned. Together
		// with the null check below, the method returns yptAttachRel whenever no intersection is
		// produced.
		if (direction.b() < 1E-08)
		{
			return yptAttachRel;
		}
		k3 normal = new k3(0.0 - direction.d(), direction.c(), 0.0, 0.0);
		cz attachLine = new cz(yptAttachRel, neighborRel);
		cz normalLine = new cz(new h3(0.0, 0.0), normal);
		h3 intersection = cz.a(attachLine, normalLine);
		if ((object)intersection == null)
		{
			return yptAttachRel;
		}
		return intersection;
	}

	internal static m1 CreateTreeLayouterIfNeeded(SSymYAutoLayout* layout, ld graph)
	{
		// The ah object is created only when the graph holds data under the b7.d key, otherwise
		// null is returned. Its settings match the reduction layouter in CreateTreeLayouter,
		// except that d(1.0) is not called here.
		if ((ch)((md)graph).f9(b7.d) != null)
		{
			ah result = new ah();
			result.e(true);
			result.a(2);
			result.g(2000);
			result.c(2000);
			return result;
		}
		return null;
	}

	internal static m1 CreateLayouter(SSymYAutoLayout* layout)
	{
		// The placement is the int at byte 52 and the style the int at byte 48. A non-zero byte
		// 101 overrides both and returns CreateAlternateLayouter's result, which skips all the
		// shared configuration below.
		int placement = *((int*)layout + 13);
		SSymAutoLayoutStyle.Style style = (SSymAutoLayoutStyle.Style)(*((int*)layout + 12));
		if (*((byte*)layout + 101) != 0)
		{
			return CreateAlternateLayouter(layout);
		}
		ll layouter = null;
		switch (style)
		{
		case (SSymAutoLayoutStyle.Style)0:
			// For styles 0 and 2, byte 100 chooses the FromSketch variant when it is non-zero.
			layouter = ((*((byte*)layout + 100) == 0) ? CreateHierarchicLayouter(layout) : CreateHierarchicLayouterFromSketch(layout));
			break;
		case (SSymAutoLayoutStyle.Style)1:
			layouter = CreateOrganicLayouter(layout);
			break;
		case (SSymAutoLayoutStyle.Style)2:
			layouter = ((*((byte*)layout + 100) == 0) ? CreateOrthogonalLayouter(layout) : CreateOrthogonalLayouterFromSketch(layout));
			break;
		case (SSymAutoLayoutStyle.Style)3:
			// Style 3 builds a layouter only for placements 1455 and 1454. Any other placement
			// leaves it null, and the check below returns null.
			if (placement == 1455)
			{
				layouter = CreateCircularLayouter(layout);
			}
			else if (placement == 1454)
			{
				layouter = CreateCompositeLayouter(layout);
			}
			break;
		case (SSymAutoLayoutStyle.Style)4:
			layouter = CreateTreeLayouter(layout);
			break;
		default:
			return null;
		}
		if (layouter == null)
		{
			return null;
		}
		// The flag comes from the int at byte 32; any non-zero value passes true.
		layouter.i(*((int*)layout + 8) != 0);
		ps ps;
		// An existing stage is reused and only configured. If that stage is not a ps, the cast
		// throws InvalidCastException.
		lf lf = layouter.y();
		if (lf == null)
		{
			ps = new ps();
			layouter.g((lf)ps);
		}
		else
		{
			ps = (ps)lf;
		}
		ps.d(false);
		ps.c(true);
		ps.a(1000.0);
		ps.a(false);
		layouter.n(true);
		layouter.h(true);
		// An i6 stage is installed only when none is present. The ot stage below is installed
		// every time, replacing any earlier one.
		if (layouter.aq() == null)
		{
			layouter.b((lf)new i6());
		}
		ot value2 = new ot();
		value2.a(true);
		value2.b(true);
		layouter.j(true);
		layouter.d((lf)value2);
		// The same reuse rule applies as for ps: an existing stage must be an fk, or the cast
		// throws.
		lf lf2 = layouter.al();
		fk fk;
		if (lf2 == null)
		{
			fk = new fk();
			layouter.i((lf)fk);
		}
		else
		{
			fk = (fk)lf2;
		}
		layouter.l(true);
		fk.a(true);
		fk.c(3000.0);
		fk.d(true);
		fk.a(97);
		return layouter;
	}

	internal static rk CreateAlternateLayouter(SSymYAutoLayout* layout)
	{
		int orientation;
		// Placement minus 1450 maps to an orientation: 0→0, 1→2, 2→1, 3→3, 4→0, 5→3, and any other
		// value gives -1. For example, placement 1452 gives orientation 1. Five factories repeat
		// this switch, so a change to the mapping must be made in each copy.
		switch (*((int*)layout + 13) - 1450)
		{
		case 0:
			orientation = 0;
			break;
		case 1:
			orientation = 2;
			break;
		case 2:
			orientation = 1;
			break;
		case 3:
			orientation = 3;
			break;
		case 4:
			orientation = 0;
			break;
		case 5:
			orientation = 3;
			break;
		default:
			orientation = -1;
			break;
		}
		rk layouter = new rk();
		layouter.d(3000.0);
		layouter.a(1);
		((ll)layouter).i(orientation);
		// The spacing is the int at byte 80. Zero or negative values fall back to 6000.0, so 0
		// gives 6000.0 and 2500 gives 2500.0.
		int spacing = *((int*)layout + 20);
		if (spacing > 0)
		{
			layouter.c((double)spacing);
		}
		else
		{
			layouter.c(6000.0);
		}
		layouter.b(3000.0);
		layouter.a(3000.0);
		return layouter;
	}

	internal static q2 CreateCircularLayouter(SSymYAutoLayout* layout)
	{
		// Unlike most factories here, this one reads no fields of the layout block.
		q2 layouter = new q2();
		layouter.a(3000);
		layouter.c(true);
		return layouter;
	}

	internal static px CreateCompositeLayouter(SSymYAutoLayout* layout)
	{
		px result = new px();
		result.a(0);
		q2 stage = result.a();
		// The null-conditional skips the setting when result.a() returns no stage.
		stage?.a(3000);
		return result;
	}

	internal static jz CreateHierarchicLayouterFromSketch(SSymYAutoLayout* layout)
	{
		int orientation;
		switch (*((int*)layout + 13) - 1450)
		{
		case 0:
			orientation = 0;
			break;
		case 1:
			orientation = 2;
			break;
		case 2:
			orientation = 1;
			break;
		case 3:
			orientation = 3;
			break;
		case 4:
			orientation = 0;
			break;
		case 5:
			orientation = 3;
			break;
		default:
			orientation = -1;
			break;
		}
		jz result = new jz();
		((u)result).d(3000.0);
		int spacing = *((int*)layout + 20);
		if (spacing > 0)
		{
			((u)result).b((double)spacing);
		}
		else
		{
			((u)result).b(6000.0);
		}
		((u)result).a(3000.0);
		((ll)result).i(orientation);
		result.ek(1);
		// a(1) is applied only when the int at byte 72 is exactly 1.
		if (*((int*)layout + 18) == 1)
		{
			((u)result).a(1);
		}
		((u)result).c(true);
		((u)result).e(true);
		return result;
	}

	internal static u CreateHierarchicLayouter(SSymYAutoLayout* layout)
	{
		int orientation;
		switch (*((int*)layout + 13) - 1450)
		{
		case 0:
			orientation = 0;
			break;
		case 1:
			orientation = 2;
			break;
		case 2:
			orientation = 1;
			break;
		case 3:
			orientation = 3;
			break;
		case 4:
			orientation = 0;
			break;
		case 5:
			orientation = 3;
			break;
		default:
			orientation = -1;
			break;
		}
		u layouter = new u();
		layouter.d(3000.0);
		int spacing = *((int*)layout + 20);
		if (spacing > 0)
		{
			layouter.b((double)spacing);
		}
		else
		{
			layouter.b(6000.0);
		}
		layouter.a(3000.0);
		((ll)layouter).i(orientation);
		layouter.ek(1);
		// This is the only difference from the FromSketch version apart from the u casts: the
		// extra b(1) call.
		layouter.b(1);
		if (*((int*)layout + 18) == 1)
		{
			layouter.a(1);
		}
		layouter.c(true);
		layouter.e(true);
		return layouter;
	}

	internal static lr CreateOrganicLayouter(SSymYAutoLayout* layout)
	{
		// All settings are fixed; nothing is read from the layout block.
		lr result = new lr();
		result.b(3000.0);
		result.e(false);
		result.a(true);
		result.a(5000L);
		result.e(0.6);
		result.d(0.5);
		result.a(fu.a);
		result.c(true);
		return result;
	}

	internal static c4 CreateOrthogonalLayouterFromSketch(SSymYAutoLayout* layout)
	{
		int orientation;
		switch (*((int*)layout + 13) - 1450)
		{
		case 0:
			orientation = 0;
			break;
		case 1:
			orientation = 2;
			break;
		case 2:
			orientation = 1;
			break;
		case 3:
			orientation = 3;
			break;
		case 4:
			orientation = 0;
			break;
		case 5:
			orientation = 3;
			break;
		default:
			orientation = -1;
			break;
		}
		c4 result = new c4();
		// This layouter gets its 2000 through a(), while CreateOrthogonalLayouter uses b(). The
		// two types take the value through different setters.
		result.a(2000);
		((ll)result).i(orientation);
		return result;
	}

	internal static fb CreateOrthogonalLayouter(SSymYAutoLayout* layout)
	{
		int orientation;
		switch (*((int*)layout + 13) - 1450)
		{
		case 0:
			orientation = 0;
			break;
		case 1:
			orientation = 2;
			break;
		case 2:
			orientation = 1;
			break;
		case 3:
			orientation = 3;
			break;
		case 4:
			orientation = 0;
			break;
		case 5:
			orientation = 3;
			break;
		default:
			orientation = -1;
			break;
		}
		fb result = new fb();
		result.b(2000);
		((ll)result).i(orientation);
		return result;
	}

	internal static iw CreateTreeLayouter(SSymYAutoLayout* layout)
	{
		int orientation;
		switch (*((int*)layout + 13) - 1450)
		{
		case 0:
			orientation = 0;
			break;
		case 1:
			orientation = 2;
			break;
		case 2:
			orientation = 1;
			break;
		case 3:
			orientation = 3;
			break;
		case 4:
			orientation = 0;
			break;
		case 5:
			orientation = 3;
			break;
		default:
			orientation = -1;
			break;
		}
		iw treeLayouter = new iw();
		kd orientationStage = new kd();
		// The orientation from the placement switch goes into a kd stage, not onto the layouter
		// directly as in the other factories.
		orientationStage.a(orientation);
		((ll)treeLayouter).c((lf)orientationStage);
		SSymTreeReductionStageEx reductionStage = new SSymTreeReductionStageEx();
		((ll)treeLayouter).e((lf)reductionStage);
		ah reductionLayouter = new ah();
		reductionLayouter.d(1.0);
		reductionLayouter.e(true);
		reductionLayouter.a(2);
		reductionLayouter.g(2000);
		reductionLayouter.c(2000);
		reductionStage.a((m1)reductionLayouter);
		// This is the same key that CreateTreeLayouterIfNeeded checks for on the graph.
		reductionStage.a((object)b7.d);
		treeLayouter.b(0);
		treeLayouter.a(1);
		treeLayouter.a(true);
		treeLayouter.d(0.0);
		// The spacing fallback matches the other factories: values of zero or below give 6000.0.
		int spacing = *((int*)layout + 20);
		if (spacing > 0)
		{
			treeLayouter.b((double)spacing);
		}
		else
		{
			treeLayouter.b(6000.0);
		}
		treeLayouter.a(3000.0);
		return treeLayouter;
	}

	internal static pa GetOrCreateNodeMap(SSymYAutoLayout* layout, ld graph, object key, [MarshalAs(UnmanagedType.U1)] bool bCreate)
	{
		// With bCreate false a missing map yields null. With it true a new map is created and
		// registered under key, so later lookups return the same map. A value of another type
		// under key makes the cast throw.
		pa map = (pa)((md)graph).f9(key);
		if (map == null && bCreate)
		{
			map = ((md)graph).an();
			((md)graph).a(key, (lq)map);
		}
		return map;
	}

	internal static ch GetOrCreateEdgeMap(SSymYAutoLayout* layout, ld graph, object key, [MarshalAs(UnmanagedType.U1)] bool bCreate)
	{
		// The edge map follows the same lookup-or-create rule as GetOrCreateNodeMap, using aq
		// instead of an.
		ch map = (ch)((md)graph).f9(key);
		if (map == null && bCreate)
		{
			map = ((md)graph).aq();
			((md)graph).a(key, (lq)map);
		}
		return map;
	}

	internal static dh* InitSymbolRef(dh* symbolRef)
	{
		*(int*)symbolRef = 0;
		return symbolRef;
	}

	internal static ISSymbol* GetSymbol(dh* symbolRef)
	{
		return *(ISSymbol**)symbolRef;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsSymbolSet(dh* symbolRef)
	{
		return *(int*)symbolRef != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsSymbolNull(dh* symbolRef, int @null)
	{
		return *(int*)symbolRef == 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsRefSet(dq* reference, int @null)
	{
		return *(int*)reference != 0;
	}

	/// <summary>
	/// Table layout: slot 0 is the allocated size, slot 1 the increment, slot 2 the element count,
	/// slot 3 the initial size until storage exists, then the data pointer. GrowTable and
	/// DestroyTable depend on these offsets. DestroyTable frees the pointer at byte 12 only when the
	/// allocated size is non-zero.
	/// </summary>
	internal static dd* InitTable(dd* table, int m_nSize, int m_nPositiveInc)
	{
		*(int*)table = 0;
		*((int*)table + 1) = m_nPositiveInc;
		*((int*)table + 2) = 0;
		*((int*)table + 3) = m_nSize;
		return table;
	}

	internal static dr.iterator* InitTableIterator(dr.iterator* iterator, dr* table)
	{
		*(int*)iterator = (int)table;
		*(int*)((byte*)iterator + 4) = 0;
		return iterator;
	}

	internal static dr.iterator* AdvanceTableIterator(dr.iterator* iterator)
	{
		*(int*)((byte*)iterator + 4) = *(int*)((byte*)iterator + 4) + 1;
		return iterator;
	}

	internal static dg* InitLinkableRef(dg* linkableRef)
	{
		*(int*)linkableRef = 0;
		return linkableRef;
	}

	internal static ISSymLinkable* GetLinkable(dg* linkableRef)
	{
		return *(ISSymLinkable**)linkableRef;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsLinkableSet(dg* linkableRef)
	{
		return *(int*)linkableRef != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsLinkableNull(dg* linkableRef, int @null)
	{
		return *(int*)linkableRef == 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsEntrySet(dt* entry)
	{
		return *(int*)entry != 0;
	}

	[SpecialName]
	internal static di* AssignBag(di* bag, di* rhs)
	{
		// The copy is done by zo, and the target is returned so assignments can be chained.
		zo((du*)bag, (du*)rhs);
		return bag;
	}

	internal static di.const_iterator* InitBagConstIterator(di.const_iterator* iterator, di* bag)
	{
		*(int*)iterator = (int)bag;
		*(int*)((byte*)iterator + 4) = 0;
		return iterator;
	}

	internal static du.iterator* AdvanceBagIterator(du.iterator* iterator)
	{
		*(int*)((byte*)iterator + 4) = *(int*)((byte*)iterator + 4) + 1;
		return iterator;
	}

	internal static di.iterator* InitBagIterator(di.iterator* iterator, di* bag)
	{
		*(int*)iterator = (int)bag;
		*(int*)((byte*)iterator + 4) = 0;
		return iterator;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsEntryNull(dx* entry, int @null)
	{
		return *(int*)entry == 0;
	}

	internal static void* AllocSymbolEntry(de* traits)
	{
		// Symbol entries are 32 bytes: an int key at byte 0, then a payload at byte 4 copied by
		// aap.
		return malloc(32u);
	}

	internal static void FreeSymbolEntry(de* traits, void* pEntry)
	{
		free(pEntry);
	}

	/// <summary>
	/// A null target is ignored. If the payload copy throws, copied stays false and the finally
	/// block calls the placement delete, which does nothing.
	/// </summary>
	internal static void CopySymbolEntry(de* traits, void* pTo, void* pFrom)
	{
		if (pTo == null)
		{
			return;
		}
		bool copied = false;
		try
		{
			*(int*)pTo = *(int*)pFrom;
			aap((eb*)((byte*)pTo + 4), (eb*)((byte*)pFrom + 4));
			copied = true;
		}
		finally
		{
			if (!copied)
			{
				delete(null, pTo);
			}
		}
	}

	internal static int HashSymbolEntry(de* traits, void* pv)
	{
		return (int)pv;
	}

	internal static void* AllocVariantEntry(eb* traits)
	{
		return malloc(28u);
	}

	internal static void FreeVariantEntry(eb* traits, void* pEntry)
	{
		free(pEntry);
	}

	internal static void CopyVariantEntry(eb* traits, void* pTo, void* pFrom)
	{
		if (pTo == null)
		{
			return;
		}
		bool copied = false;
		try
		{
			*(int*)pTo = *(int*)pFrom;
			SRepVariant* ptr = (SRepVariant*)((byte*)pTo + 4);
			*(int*)ptr = 0;
			acp(ptr, (SRepVariant*)((byte*)pFrom + 4));
			copied = true;
		}
		finally
		{
			if (!copied)
			{
				delete(null, pTo);
			}
		}
	}

	internal static void DestroyVariantEntry(eb* traits, void* p)
	{
		// Only the payload at byte 4 is cleared. The entry's memory is released separately by
		// FreeVariantEntry.
		SRepVariant* variant = (SRepVariant*)((byte*)p + 4);
		ClearVariant(variant);
	}

	internal static int HashVariantEntry(eb* traits, void* pv)
	{
		// Each Hash routine returns the pointer value itself, so entries hash by address, not by
		// content.
		return (int)pv;
	}

	internal static void* AllocTableEntry(ea* traits)
	{
		return malloc(36u);
	}

	internal static void FreeTableEntry(ea* traits, void* pEntry)
	{
		free(pEntry);
	}

	internal static void CopyTableEntry(ea* traits, void* pTo, void* pFrom)
	{
		if (pTo == null)
		{
			return;
		}
		bool copied = false;
		try
		{
			*(int*)pTo = *(int*)pFrom;
			// The table payload at byte 4 is copied by aaq after the key, with the same failure
			// path as the other copy routines.
			aaq((dr*)((byte*)pTo + 4), (dr*)((byte*)pFrom + 4));
			copied = true;
		}
		finally
		{
			if (!copied)
			{
				delete(null, pTo);
			}
		}
	}

	internal static void DestroyTableEntry(ea* traits, void* p)
	{
		// The embedded table follows the DestroyTable rule: byte 12 is freed only when its size at
		// byte 0 is non-zero.
		dd* ptr = (dd*)((byte*)p + 4);
		aar((dr*)ptr);
		if (*(int*)ptr != 0)
		{
			free(*(void**)((byte*)ptr + 12));
		}
	}

	internal static int HashTableEntry(ea* traits, void* pv)
	{
		return (int)pv;
	}

	internal static void* AllocPointerEntry(ec* traits)
	{
		return malloc(20u);
	}

	internal static void FreePointerEntry(ec* traits, void* pEntry)
	{
		free(pEntry);
	}

	internal static void CopyPointerEntry(ec* traits, void* pTo, void* pFrom)
	{
		// Pointer and link entries copy only the int at byte 0 and need no destruction, so their
		// Destroy routines are empty.
		if (pTo != null)
		{
			*(int*)pTo = *(int*)pFrom;
		}
	}

	internal static void DestroyPointerEntry(ec* traits, void* p)
	{
	}

	internal static int HashPointerEntry(ec* traits, void* pv)
	{
		return (int)pv;
	}

	internal static void* AllocLinkEntry(ed* traits)
	{
		return malloc(20u);
	}

	internal static void FreeLinkEntry(ed* traits, void* pEntry)
	{
		free(pEntry);
	}

	internal static void CopyLinkEntry(ed* traits, void* pTo, void* pFrom)
	{
		if (pTo != null)
		{
			*(int*)pTo = *(int*)pFrom;
		}
	}

	internal static void DestroyLinkEntry(ed* traits, void* p)
	{
	}

	internal static int HashLinkEntry(ed* traits, void* pv)
	{
		return (int)pv;
	}

	internal static void EnsureStringCapacity(ATL.dl* str, int nLength)
	{
		// The CStringData header sits 16 bytes before the character pointer. Data length is at
		// header offset 4, allocated length at 8, and the reference count at 12.
		ATL.CStringData* ptr = (ATL.CStringData*)(*(byte**)str - 16);
		int dataLength = *(int*)((byte*)ptr + 4);
		// The request is raised to at least the current data length, so the call never asks to
		// shrink below the text already held.
		if (dataLength > nLength)
		{
			nLength = dataLength;
		}
		// With more than one reference the string goes to aam with the requested length, and none
		// of the growth steps below run.
		if (*(int*)((byte*)ptr + 12) > 1)
		{
			aam(str, nLength);
			return;
		}
		int allocLength = *(int*)((byte*)ptr + 8);
		if (allocLength < nLength)
		{
			// Growth doubles up to 1024 and then adds 1024, but never gives less than the request.
			// Allocation 600 needing 700 gives 1200, 2000 needing 2100 gives 3024, and 10 needing
			// 50 gives 50.
			int newLength = allocLength;
			if (newLength > 1024)
			{
				newLength += 1024;
			}
			else
			{
				newLength <<= 1;
			}
			if (newLength < nLength)
			{
				newLength = nLength;
			}
			aan(str, newLength);
		}
	}

	internal static void ThrowOutOfMemory()
	{
		// The code is negative and so counts as a failure, which means ThrowForHResult always
		// throws here.
		ThrowForHResult(-2147024882);
	}

	/// <summary>
	/// Grows a table's storage by one step. A table without storage (size at offset 0 is zero) is
	/// allocated with the initial size stored in slot 3 and the increment in slot 1, as written by
	/// InitTable. Otherwise a positive increment means additive growth, and a zero or negative
	/// increment means proportional growth.
	/// </summary>
	internal static void GrowTable(dr* table)
	{
		int size = *(int*)table;
		if (size == 0)
		{
			abq(table, *((int*)table + 3), *((int*)table + 1));
			return;
		}
		int increment = *((int*)table + 1);
		if (increment > 0)
		{
			// The increment doubles once the size exceeds eight times the increment, so large
			// tables take fewer reallocations. Example: size 100 with increment 10 gives 100 >
			// 80, so the increment becomes 20 and the new size is 120.
			if (size > increment << 3)
			{
				*((int*)table + 1) = increment << 1;
			}
			abp(table, *((int*)table + 1) + size);
			return;
		}
		// The two 16-bit halves of slot 1, at bytes 4 and 6, act as numerator and denominator.
		// Size 40 with halves 3 and 2 gives 40 * 3 / 2 = 60.
		int newSize = MulDiv(size, *((short*)table + 2), *((short*)table + 3));
		// The size is read again after the MulDiv call before it is compared with the new size.
		size = *(int*)table;
		if (newSize <= size)
		{
			// If the ratio does not grow the table, for example 1 and 1, the new size is one more
			// than the old.
			newSize = size + 1;
		}
		abp(table, newSize);
	}
}
