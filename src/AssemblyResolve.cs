/*
 * Loads assemblies the runtime cannot resolve by looking for a same-named .dll beside the
 * executing assembly, returning null if it is missing or fails to load.
 */
using System;
using System.Reflection;
using System.IO;

class AssemblyResolve
{
	public static ResolveEventHandler resolveEventHandler = new ResolveEventHandler( AssemblyResolve_Handler );
	
	public static Assembly AssemblyResolve_Handler(Object sender, ResolveEventArgs args) {
		string dllName = "";
		// Text before the first comma is the simple name; with no comma the path is just the
		// directory, which File.Exists rejects.
		int i = args.Name.IndexOf(',');
		if( i > 0 ) {
			dllName = args.Name.Substring(0, i);
			dllName += ".dll";
		}
		string filepath = Path.Combine( Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location ), dllName );
		if( !File.Exists( filepath ) ) {
			return null;
		}
		Assembly assembly = null;
		try {
			assembly = Assembly.LoadFrom( filepath );
		}
		catch( Exception ) {
			return null;
		}
		return assembly;
	}
}
