/*
 * Tests that start the module inside a fresh child application domain, record what happens into a
 * Log kept by the parent, and compare the recorded text. InChild creates the domain, stores the
 * log under "log", runs the callback, unloads the domain and then returns the text, so work done
 * during unload is captured too. The exit-list tests expect registered functions to run newest
 * first, the per-domain list before the per-process one. The last test runs in the test's own
 * domain.
 */
using System;
using Xunit;

public unsafe class StartupTests
{
	/// <summary>
	/// Deriving from MarshalByRefObject makes calls from the child domain reach this one parent
	/// instance through a proxy, so entries written there remain visible after unload.
	/// </summary>
	public class Log : MarshalByRefObject
	{
		public string Text = "";

		public void Add(string entry)
		{
			Text += entry + " ";
		}
	}

	/// <summary>
	/// Only child domains built by InChild have the "log" slot set.
	/// </summary>
	static Log Shared => (Log)AppDomain.CurrentDomain.GetData("log");

	static void First() => Shared.Add("first");

	static void Second() => Shared.Add("second");

	static void Process() => Shared.Add("process");

	static void Throwing() => throw new InvalidOperationException("cleanup");

	/// <summary>
	/// Runs the action in a new domain, which starts its own copy of the module, then unloads it.
	/// </summary>
	static string InChild(CrossAppDomainDelegate action)
	{
		AppDomain child = AppDomain.CreateDomain("child", null, AppDomain.CurrentDomain.SetupInformation);
		Log log = new Log();
		child.SetData("log", log);
		child.DoCallBack(action);
		// Unload must come before reading the text, because the exit functions write their entries
		// during unload.
		AppDomain.Unload(child);
		return log.Text;
	}

	static void StartAndRegister()
	{
		Shared.Add("count=" + Module1.domainCount + " initialized=" + Module1.appDomainInitialized + " lists=" + (Module1.__onexitbegin_m != null && Module1.__onexitbegin_app_domain != null));
		Module1._atexit_m_appdomain(&First);
		Module1._atexit_m_appdomain(&Second);
		Module1._atexit_m(&Process);
	}

	[Fact]
	public void TheModuleStartsOnFirstCallAndItsUnloadRunsTheExitLists()
	{
		// The count and flag are read on the first call into the module; "second first" is the
		// per-domain list in reverse order, followed by the per-process entry.
		Assert.Equal("count=1 initialized=1 lists=True second first process ", InChild(StartAndRegister));
	}

	static void UnloadRaisedTwice()
	{
		// Forty registrations, which the expected string requires to be kept and run in full.
		for (int i = 0; i < 40; i++)
		{
			Module1._atexit_m_appdomain(&First);
		}
		Module1._atexit_m_appdomain(&Second);
		Module1._atexit_m(&Process);
		Module1.DomainUnload(null, EventArgs.Empty);
		// The repeated event must not run the lists again; each name appears only as often as it
		// was registered.
		Module1.DomainUnload(null, EventArgs.Empty);
		Shared.Add("flags=" + Module1.perProcessInitialized + Module1.nativeInitialized + Module1.ownsNativeStartup + " count=" + Module1.domainCount + " native=" + Module1.__native_startup_state + " initialized=" + Module1.initialized);
	}

	[Fact]
	public void UnloadRunsEachListOnceNewestFirstAndTheLastDomainClearsTheStartupFlags()
	{
		string firsts = string.Concat(System.Linq.Enumerable.Repeat("first ", 40));
		Assert.Equal("second " + firsts + "process flags=FalseFalseFalse count=0 native=__uninitialized initialized=False ", InChild(UnloadRaisedTwice));
	}

	static void FailedLoad()
	{
		ModuleStartup.LanguageSupport languageSupport;
		Module1.CreateLanguageSupport(&languageSupport);
		Module1.SetHandleMessage((q*)&languageSupport, "The C++ module failed to load during process initialization.\n");
		Exception failure = new InvalidOperationException("stage");
		try
		{
			Module1.ThrowModuleLoadException(Module1.GetHandleMessage((q*)&languageSupport), failure);
		}
		catch (Exception e)
		{
			Shared.Add(e.Message.Trim() + " inner=" + (e.InnerException == failure));
		}
		Module1._atexit_m_appdomain(&Throwing);
		try
		{
			// The expected AggregateException holds the exit function's exception first and the
			// original failure second.
			Module1.CleanupAfterFailedLoad(&languageSupport, failure);
		}
		catch (AggregateException e)
		{
			Shared.Add(e.InnerExceptions[0].Message + " " + (e.InnerExceptions[1] == failure));
		}
		Module1.DestroyLanguageSupport(&languageSupport);
		Shared.Add("count=" + Module1.domainCount);
	}

	[Fact]
	public void AFailedStageReportsItsMessageAndCleanupUndoesTheCount()
	{
		Assert.Equal("The C++ module failed to load during process initialization. inner=True cleanup True count=0 ", InChild(FailedLoad));
	}

	[Fact]
	public void TheLockSlotIsFilledOnceAndHandleSlotsKeepTheirMessage()
	{
		Assert.True(Module1.EnsureInitialized());
		fixed (ModuleStartup.ac* lockSlot = &Module1.lockSlot)
		{
			int handle = *(int*)lockSlot;
			Assert.True(Module1.EnsureInitialized());
			// A second EnsureInitialized must leave the stored handle as it was.
			Assert.Equal(handle, *(int*)lockSlot);
		}
		q slot;
		Module1.AllocHandle(&slot);
		Module1.SetHandleMessage(&slot, "stage");
		Assert.Equal("stage", Module1.GetHandleMessage(&slot));
		Module1.FreeHandle(&slot);
		Assert.Null(Module1.GetHandleFromSlot((ModuleStartup.ac*)&slot));
	}
}
