/*
 * Checks which layouter CreateLayouter builds from a settings block and which setters it calls, by
 * reading what the stub engine recorded in Values. It also checks the assembly resolver, the
 * data-provider maps and the coordinate helpers. Create fills only the fields that the cases vary,
 * so each case differs only by style, placement code, spacing and flags.
 */
using System;
using System.Reflection;
using Xunit;

public unsafe class LayoutTests
{
	static Delegate[] ResolveHandlers()
	{
		// The event's non-public instance field of that name is read by reflection; a null field
		// means no handler, hence the empty array.
		Delegate handlers = (Delegate)typeof(AppDomain).GetField("AssemblyResolve", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppDomain.CurrentDomain);
		return handlers == null ? new Delegate[0] : handlers.GetInvocationList();
	}

	[Fact]
	public void TheEngineLoadsFromTheModuleFolder()
	{
		// Passing 1 adds the module's handler to the current domain and 0 removes it. The test
		// ends with it removed, so other tests start without it.
		Module1.SResolveAssemblies(1);
		Assert.Contains(AssemblyResolve.resolveEventHandler, ResolveHandlers());
		Assert.True(Module1.SIsAutoLayoutAvailable());
		Assembly engine = AssemblyResolve.AssemblyResolve_Handler(null, new ResolveEventArgs("LayoutEngine, Version=1.0.0.0, Culture=neutral"));
		Assert.Equal("LayoutEngine", engine.GetName().Name);
		Module1.SResolveAssemblies(0);
		Assert.DoesNotContain(AssemblyResolve.resolveEventHandler, ResolveHandlers());
	}

	[Fact]
	public void TheResolverDeclinesMissingFilesAndNamesWithoutAComma()
	{
		// The handler returns null both for a file that is not there and for a name with no comma.
		Assert.Null(AssemblyResolve.AssemblyResolve_Handler(null, new ResolveEventArgs("Missing, Version=1.0.0.0")));
		Assert.Null(AssemblyResolve.AssemblyResolve_Handler(null, new ResolveEventArgs("LayoutEngine")));
	}

	/// <summary>
	/// A settings block as the host fills it.
	/// </summary>
	static m1 Create(int style, int placement, int spacing = 0, byte sketch = 0, byte alternate = 0, int field8 = 0, int field18 = 0)
	{
		// 26 ints make the 104-byte block: index 8 is byte 32, 12 is byte 48, 13 is byte 52, 18 is
		// byte 72 and 20 is byte 80, and bytes 100 and 101 lie in the last int.
		int* layout = stackalloc int[26];
		layout[8] = field8;
		layout[12] = style;
		layout[13] = placement;
		layout[18] = field18;
		layout[20] = spacing;
		((byte*)layout)[100] = sketch;
		((byte*)layout)[101] = alternate;
		return Module1.CreateLayouter((SSymYAutoLayout*)layout);
	}

	[Fact]
	public void TheHierarchicLayouterGetsItsSettingsAndTheCommonStages()
	{
		// Style 0 gives the hierarchic layouter; a spacing of 0 becomes 6000, and placement 1451
		// becomes orientation 2.
		u layouter = Assert.IsType<u>(Create(0, 1451));
		Assert.Equal(2, layouter.Values["i(int)"]);
		Assert.Equal(6000.0, layouter.Values["b(double)"]);
		Assert.Equal(1, layouter.Values["b(int)"]);
		Assert.Equal(false, layouter.Values["i(bool)"]);
		Assert.Equal(1000.0, Assert.IsType<ps>(layouter.y()).Values["a(double)"]);
		Assert.IsType<i6>(layouter.aq());
		Assert.Equal(true, Assert.IsType<ot>(layouter.Values["d(lf)"]).Values["b(bool)"]);
		Assert.Equal(97, Assert.IsType<fk>(layouter.al()).Values["a(int)"]);
	}

	[Theory]
	[InlineData(1450, 0)]
	[InlineData(1451, 2)]
	[InlineData(1452, 1)]
	[InlineData(1453, 3)]
	[InlineData(1454, 0)]
	[InlineData(1455, 3)]
	[InlineData(1456, -1)]
	public void PlacementCodesBecomeOrientations(int placement, int orientation)
	{
		// Styles 0 and 4 map placement codes alike: 1450 and 1454 give 0, 1451 gives 2, 1452 gives
		// 1, 1453 and 1455 give 3, and other codes give -1. The tree style passes the result to
		// its c(lf) stage, not to the layouter.
		Assert.Equal(orientation, Create(0, placement).Values["i(int)"]);
		Assert.Equal(orientation, Assert.IsType<kd>(Create(4, placement).Values["c(lf)"]).Values["a(int)"]);
	}

	[Fact]
	public void StylesAndFlagsSelectTheLayouter()
	{
		// With style 0 the sketch flag selects jz, which gets no b(int) setting; the int at index
		// 18 sets a(int) to 1, and the int at index 8 turns i(bool) true.
		Assert.False(Assert.IsType<jz>(Create(0, 1450, sketch: 1)).Values.ContainsKey("b(int)"));
		Assert.Equal(1, Create(0, 1450, field18: 1).Values["a(int)"]);
		Assert.Equal(true, Create(0, 1450, field8: 1).Values["i(bool)"]);
		Assert.IsType<lr>(Create(1, 1450));
		Assert.IsType<fb>(Create(2, 1450));
		Assert.IsType<c4>(Create(2, 1450, sketch: 1));
		Assert.IsType<q2>(Create(3, 1455));
		// Style 3 depends on the placement: 1455 gives circular, 1454 gives composite, whose inner
		// circular layouter gets 3000, and 1450 gives none. Style 5 gives none.
		Assert.Equal(3000, Assert.IsType<px>(Create(3, 1454)).a().Values["a(int)"]);
		Assert.Null(Create(3, 1450));
		Assert.Null(Create(5, 1450));
		// With both flags set, style 2 gives rk: orientation 1 from 1452, spacing 2500 in
		// c(double) and no g(lf) stage.
		rk alternate = Assert.IsType<rk>(Create(2, 1452, 2500, 1, 1));
		Assert.Equal(1, alternate.Values["i(int)"]);
		Assert.Equal(2500.0, alternate.Values["c(double)"]);
		Assert.Null(alternate.y());
	}

	[Fact]
	public void ASpacingOfZeroOrLessFallsBackTo6000()
	{
		// A positive spacing is passed as given; 0 and -1 fall back to 6000, set through c(double)
		// when the alternate flag is set.
		Assert.Equal(2500.0, Create(0, 1450, 2500).Values["b(double)"]);
		Assert.Equal(6000.0, Create(4, 1450, -1).Values["b(double)"]);
		Assert.Equal(6000.0, Create(1, 1450, 0, 0, 1).Values["c(double)"]);
	}

	[Fact]
	public void TheTreeLayouterCarriesItsReductionStage()
	{
		iw layouter = Assert.IsType<iw>(Create(4, 1450));
		SSymTreeReductionStageEx reduction = Assert.IsType<SSymTreeReductionStageEx>(layouter.Values["e(lf)"]);
		Assert.True(reduction.canLayout(new ld()));
		Assert.Equal(2000, Assert.IsType<ah>(reduction.Values["a(m1)"]).Values["g(int)"]);
		Assert.Same(b7.d, reduction.Values["a(object)"]);
		ld graph = new ld();
		// Until the graph has an edge map under b7.d no layouter is made; once GetOrCreateEdgeMap
		// creates it, an ah with a(int) 2 comes back.
		Assert.Null(Module1.CreateTreeLayouterIfNeeded(null, graph));
		Module1.GetOrCreateEdgeMap(null, graph, b7.d, true);
		Assert.Equal(2, Assert.IsType<ah>(Module1.CreateTreeLayouterIfNeeded(null, graph)).Values["a(int)"]);
	}

	[Fact]
	public void DataMapsAreCreatedOnlyWhenAskedAndFoundAgain()
	{
		ld graph = new ld();
		object nodes = new object();
		object edges = new object();
		// A false flag only looks the map up; true creates it once, and later calls with either
		// flag return that same map.
		Assert.Null(Module1.GetOrCreateNodeMap(null, graph, nodes, false));
		pa nodeMap = Module1.GetOrCreateNodeMap(null, graph, nodes, true);
		Assert.Same(nodeMap, Module1.GetOrCreateNodeMap(null, graph, nodes, false));
		Assert.Null(Module1.GetOrCreateEdgeMap(null, graph, edges, false));
		ch edgeMap = Module1.GetOrCreateEdgeMap(null, graph, edges, true);
		Assert.Same(edgeMap, Module1.GetOrCreateEdgeMap(null, graph, edges, true));
	}

	[Fact]
	public void CoordinatesFlipYAndMoveBetweenCentres()
	{
		int* point = stackalloc int[] { 7, 9 };
		h3 layoutPoint = Module1.ToLayoutPoint((SSymPoint*)point);
		Assert.Equal(7.0, layoutPoint.X);
		Assert.Equal(-9.0, layoutPoint.Y);
		// ToRelative subtracts the centre (7 - 100 = -93), and ToAbsolute adds it back.
		h3 relative = Module1.ToRelative(layoutPoint, 100.0, 50.0);
		Assert.Equal(-93.0, relative.X);
		h3 absolute = Module1.ToAbsolute(relative, 100.0, 50.0);
		Assert.Equal(7.0, absolute.X);
		Assert.Equal(-9.0, absolute.Y);
	}

	[Fact]
	public void TheAttachPointIsProjectedOntoTheNormalThroughTheCentre()
	{
		h3 attach = new h3(0.0, 10.0);
		// With the other point offset from the centre by (10, 0), (0, 10) becomes (5, 5). With an
		// offset of (0, 10), the attach point object comes back unchanged.
		h3 projected = Module1.ProjectAttachPoint(null, attach, new h3(110.0, 50.0), 100.0, 50.0);
		Assert.Equal(5.0, projected.X, 9);
		Assert.Equal(5.0, projected.Y, 9);
		Assert.Same(attach, Module1.ProjectAttachPoint(null, attach, new h3(100.0, 60.0), 100.0, 50.0));
	}
}
