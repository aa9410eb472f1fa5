// Stand-in for the Java runtime's rectangle class, which the module constructs to check that the
// runtime loads.
namespace java.awt
{
	public class Rectangle
	{
	}
}
