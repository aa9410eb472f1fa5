using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
	[FixedAddressValueType]
	internal static bool perProcessInitialized;

	[FixedAddressValueType]
	internal static bool nativeInitialized;

	[FixedAddressValueType]
	internal static int domainCount;

	[FixedAddressValueType]
	internal static bool ownsNativeStartup;

	[FixedAddressValueType]
	internal static uint __exit_list_size;

	[FixedAddressValueType]
	internal static void** __onexitbegin_m;

	[FixedAddressValueType]
	internal static void** __onexitend_m;

	[FixedAddressValueType]
	internal static uint __native_dllmain_reason = uint.MaxValue;

	[FixedAddressValueType]
	internal static uint __native_vcclrit_reason = uint.MaxValue;

	[FixedAddressValueType]
	internal static __enative_startup_state __native_startup_state;

	/// <summary>
	/// The module's start, as its module initializer runs it.
	/// </summary>
	static Module1()
	{
		ModuleStartup.LanguageSupport languageSupport;
		CreateLanguageSupport(&languageSupport);
		try
		{
			LoadModule(&languageSupport);
		}
		finally
		{
			DestroyLanguageSupport(&languageSupport);
		}
	}

	/// <summary>
	/// Runs the initialization stages in order. Each stage first names itself on the handle, so a
	/// failure reports the stage it happened in, and its state stays Started.
	/// </summary>
	internal static void InitializeModule(ModuleStartup.LanguageSupport* languageSupport)
	{
		ResetAppDomainInitialized();
		ResetExitCallbackRan();
		ResetInitialized();
		ResetVtableStartupState();
		ResetNativeStartupState();
		ResetModuleStartupState();
		ResetProcessStartupState();
		// No native vtables need fixing up in this module, so that stage is done at once.
		vtableStartupState = ModuleStartup.Progress.State.Finished;
		SetHandleMessage((q*)languageSupport, "The C++ module failed to load during native initialization.\n");
		nativeStartupState = ModuleStartup.Progress.State.Started;
		if (IsInitializationRequired())
		{
			InitializeDefaultAppDomain(languageSupport);
		}
		nativeStartupState = ModuleStartup.Progress.State.Finished;
		SetHandleMessage((q*)languageSupport, "The C++ module failed to load during process initialization.\n");
		processStartupState = ModuleStartup.Progress.State.Started;
		_initatexit_m();
		RegisterProcessExit();
		processStartupState = ModuleStartup.Progress.State.Finished;
		SetHandleMessage((q*)languageSupport, "The C++ module failed to load during appdomain initialization.\n");
		moduleStartupState = ModuleStartup.Progress.State.Started;
		_initatexit_app_domain();
		RegisterAppDomainExit();
		moduleStartupState = ModuleStartup.Progress.State.Finished;
		RegisterUnloadEvents(languageSupport);
		initialized = true;
		appDomainInitialized = 1;
	}

	/// <summary>
	/// The default domain's part: the process is marked initialized, and the native startup is
	/// marked done by this module, which then owns it, so that ExitCallback runs _cexit.
	/// </summary>
	internal static void InitializeProcess()
	{
		if (NeedsPerProcessInitialization())
		{
			perProcessInitialized = true;
		}
		if (NeedsNativeInitialization())
		{
			__native_startup_state = __enative_startup_state.__initialized;
			ownsNativeStartup = true;
			nativeInitialized = true;
		}
	}

	/// <summary>
	/// The process-level uninitialization that the last domain to unload runs.
	/// </summary>
	internal static void UninitializeProcess()
	{
		ExitCallback(null);
	}

	/// <summary>
	/// The module keeps per-process state: the process exit list and its stage.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsPerProcessInitialization()
	{
		return true;
	}

	/// <summary>
	/// The module holds native code, the host's runtime library, whose startup it runs.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsNativeInitialization()
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsLockInitialized()
	{
		fixed (ModuleStartup.ac* slot = &lockSlot)
		{
			return GetHandleFromSlot(slot) != null;
		}
	}

	internal static void InitializeLock()
	{
		fixed (ModuleStartup.ac* slot = &lockSlot)
		{
			IntPtr intPtr = (IntPtr)GCHandle.Alloc(new object());
			*(int*)slot = (int)intPtr.ToPointer();
		}
	}

	/// <summary>
	/// Registered for the app domain's exit: the domain's stage is undone.
	/// </summary>
	internal static void ResetAppDomainStage()
	{
		ResetModuleStartupState();
		ResetInitialized();
	}

	/// <summary>
	/// Registered for the process exit: the process and native stages are undone.
	/// </summary>
	internal static void ResetProcessStages()
	{
		ResetProcessStartupState();
		ResetNativeStartupState();
	}

	internal static void _atexit_m(delegate* <void> fn)
	{
		AppendExit(ref __onexitbegin_m, ref __onexitend_m, ref __exit_list_size, fn);
	}

	internal static void _atexit_m_appdomain(delegate* <void> fn)
	{
		AppendExit(ref __onexitbegin_app_domain, ref __onexitend_app_domain, ref __exit_list_size_app_domain, fn);
	}

	internal static void _exit_callback()
	{
		RunExit(ref __onexitbegin_m, ref __onexitend_m);
	}

	internal static void _app_exit_callback()
	{
		RunExit(ref __onexitbegin_app_domain, ref __onexitend_app_domain);
	}

	/// <summary>
	/// Appends an encoded function pointer to an exit list whose begin and end are kept encoded.
	/// The list's storage is size four-byte slots, as the _initatexit functions allocate it, and
	/// doubles when the next pointer does not fit.
	/// </summary>
	internal static void AppendExit(ref void** begin, ref void** end, ref uint size, delegate* <void> fn)
	{
		void** first = (void**)_decode_pointer(begin);
		void** last = (void**)_decode_pointer(end);
		if ((byte*)(last + 1) > (byte*)first + size * 4)
		{
			size <<= 1;
			void** grown = (void**)Marshal.ReAllocHGlobal(new IntPtr(first), new IntPtr(size * 4)).ToPointer();
			last = grown + (last - first);
			begin = (void**)_encode_pointer(grown);
		}
		*last = _encode_pointer(fn);
		end = (void**)_encode_pointer(last + 1);
	}

	/// <summary>
	/// Runs an exit list's functions, newest first, and frees it. The list is cleared before the
	/// first function runs, so it runs once.
	/// </summary>
	internal static void RunExit(ref void** begin, ref void** end)
	{
		if (begin == null)
		{
			return;
		}
		void** first = (void**)_decode_pointer(begin);
		void** last = (void**)_decode_pointer(end);
		begin = null;
		end = null;
		while (last > first)
		{
			last--;
			((delegate* <void>)_decode_pointer(*last))();
		}
		Marshal.FreeHGlobal(new IntPtr(first));
	}
}
