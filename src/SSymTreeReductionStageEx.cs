/*
 * A layout stage whose canLayout accepts every graph without checking it.
 */
using System.Runtime.InteropServices;

class SSymTreeReductionStageEx : ia
{
	[return: MarshalAs(UnmanagedType.U1)]
	public override bool canLayout(ak graph)
	{
		return true;
	}
}
