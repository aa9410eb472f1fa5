using System;
using System.Collections.Generic;

/// <summary>
/// The host's part: loads the layout engine, fills a layout settings block from the command line
/// and prints the layouter that the module configures from it.
/// </summary>
unsafe class Program
{
	static readonly Dictionary<string, string> kinds = new Dictionary<string, string>
	{
		{ "u", "hierarchic" }, { "jz", "hierarchic from sketch" }, { "lr", "organic" }, { "fb", "orthogonal" },
		{ "c4", "orthogonal from sketch" }, { "q2", "circular" }, { "px", "composite" }, { "iw", "tree" }, { "rk", "alternate" },
	};

	static int Main(string[] args)
	{
		if (args.Length < 3)
		{
			Console.WriteLine("usage: Example <style 0-4> <placement 1450-1455> <spacing> [from-sketch 0|1] [alternate 0|1]");
			return 2;
		}
		Module1.SResolveAssemblies(1);
		Console.WriteLine("layout engine available: " + Module1.SIsAutoLayoutAvailable());
		byte* layout = stackalloc byte[sizeof(SSymYAutoLayout)];
		*((int*)layout + 12) = int.Parse(args[0]);
		*((int*)layout + 13) = int.Parse(args[1]);
		*((int*)layout + 20) = int.Parse(args[2]);
		layout[100] = (byte)(args.Length > 3 ? int.Parse(args[3]) : 0);
		layout[101] = (byte)(args.Length > 4 ? int.Parse(args[4]) : 0);
		m1 layouter = Module1.CreateLayouter((SSymYAutoLayout*)layout);
		if (layouter == null)
		{
			Console.WriteLine("these settings select no layouter");
			return 0;
		}
		Print(layouter, "");
		return 0;
	}

	/// <summary>
	/// Prints an engine object's kind and every setting the module gave it, stages and inner
	/// layouters nested below.
	/// </summary>
	static void Print(Kept configured, string indent)
	{
		string name = configured.GetType().Name;
		Console.WriteLine(kinds.ContainsKey(name) ? name + " (" + kinds[name] + " layouter)" : name);
		foreach (KeyValuePair<string, object> setting in configured.Values)
		{
			Console.Write(indent + "    " + setting.Key + " = ");
			if (setting.Value is Kept inner)
			{
				Print(inner, indent + "    ");
			}
			else
			{
				Console.WriteLine(setting.Value);
			}
		}
	}
}
