// Stand-in for the outside graph-layout engine: only the members that the module calls. Layouters
// and stages do no layout; their setters keep what they are given in Values, under the member's
// name and parameter type, so that what the module configured can be read back. The graph's
// data-provider registry and the geometry do the real work.
using System;
using System.Collections.Generic;

public abstract class Kept
{
	public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

	protected void Set(string member, object value)
	{
		Values[member] = value;
	}

	protected object Get(string member)
	{
		object value;
		Values.TryGetValue(member, out value);
		return value;
	}
}

public class ak
{
}

public class md : ak
{
	readonly Dictionary<object, lq> providers = new Dictionary<object, lq>();

	public lq f9(object key)
	{
		lq provider;
		providers.TryGetValue(key, out provider);
		return provider;
	}

	public void a(object key, lq provider) => providers[key] = provider;

	public pa an() => new pa();

	public ch aq() => new ch();
}

public class ld : md
{
}

public class lq
{
}

public class pa : lq
{
}

public class ch : lq
{
}

public static class b7
{
	public static readonly object d = new object();
}

public enum fu
{
	a
}

public class h3
{
	public readonly double X;
	public readonly double Y;

	public h3(double x, double y)
	{
		X = x;
		Y = y;
	}

	public h3 c(double dx, double dy) => new h3(X + dx, Y + dy);
}

public class k3
{
	readonly double x;
	readonly double y;

	public k3(h3 p1, h3 p2) : this(p1.X, p1.Y, p2.X, p2.Y)
	{
	}

	public k3(double x1, double y1, double x2, double y2)
	{
		x = x1 - x2;
		y = y1 - y2;
	}

	public double c() => x;

	public double d() => y;

	public double b() => Math.Sqrt(x * x + y * y);
}

public class cz
{
	readonly h3 p;
	readonly k3 v;

	public cz(h3 p1, h3 p2) : this(p1, new k3(p1, p2))
	{
	}

	public cz(h3 point, k3 direction)
	{
		p = point;
		v = direction;
	}

	/// <summary>
	/// The intersection of two lines, or null when they are parallel.
	/// </summary>
	public static h3 a(cz l1, cz l2)
	{
		double cross = l1.v.c() * l2.v.d() - l1.v.d() * l2.v.c();
		if (cross == 0.0)
		{
			return null;
		}
		double t = ((l2.p.X - l1.p.X) * l2.v.d() - (l2.p.Y - l1.p.Y) * l2.v.c()) / cross;
		return new h3(l1.p.X + t * l1.v.c(), l1.p.Y + t * l1.v.d());
	}
}

public class m1 : Kept
{
}

public class ll : m1
{
	public void i(bool v) => Set("i(bool)", v);
	public void i(int v) => Set("i(int)", v);
	public void i(lf v) => Set("i(lf)", v);
	public lf al() => (lf)Get("i(lf)");
	public void g(lf v) => Set("g(lf)", v);
	public lf y() => (lf)Get("g(lf)");
	public void b(lf v) => Set("b(lf)", v);
	public lf aq() => (lf)Get("b(lf)");
	public void c(lf v) => Set("c(lf)", v);
	public void d(lf v) => Set("d(lf)", v);
	public void e(lf v) => Set("e(lf)", v);
	public void h(bool v) => Set("h(bool)", v);
	public void j(bool v) => Set("j(bool)", v);
	public void l(bool v) => Set("l(bool)", v);
	public void n(bool v) => Set("n(bool)", v);
}

public class u : ll
{
	public void a(double v) => Set("a(double)", v);
	public void a(int v) => Set("a(int)", v);
	public void b(double v) => Set("b(double)", v);
	public void b(int v) => Set("b(int)", v);
	public void c(bool v) => Set("c(bool)", v);
	public void d(double v) => Set("d(double)", v);
	public void e(bool v) => Set("e(bool)", v);
	public void ek(int v) => Set("ek(int)", v);
}

public class jz : u
{
}

public class lr : ll
{
	public void a(bool v) => Set("a(bool)", v);
	public void a(long v) => Set("a(long)", v);
	public void a(fu v) => Set("a(fu)", v);
	public void b(double v) => Set("b(double)", v);
	public void c(bool v) => Set("c(bool)", v);
	public void d(double v) => Set("d(double)", v);
	public void e(bool v) => Set("e(bool)", v);
	public void e(double v) => Set("e(double)", v);
}

public class c4 : ll
{
	public void a(int v) => Set("a(int)", v);
}

public class fb : ll
{
	public void b(int v) => Set("b(int)", v);
}

public class iw : ll
{
	public void a(bool v) => Set("a(bool)", v);
	public void a(int v) => Set("a(int)", v);
	public void a(double v) => Set("a(double)", v);
	public void b(int v) => Set("b(int)", v);
	public void b(double v) => Set("b(double)", v);
	public void d(double v) => Set("d(double)", v);
}

public class rk : ll
{
	public void a(int v) => Set("a(int)", v);
	public void a(double v) => Set("a(double)", v);
	public void b(double v) => Set("b(double)", v);
	public void c(double v) => Set("c(double)", v);
	public void d(double v) => Set("d(double)", v);
}

public class q2 : ll
{
	public void a(int v) => Set("a(int)", v);
	public void c(bool v) => Set("c(bool)", v);
}

public class px : ll
{
	readonly q2 circular = new q2();

	public void a(int v) => Set("a(int)", v);

	/// <summary>
	/// The circular layouter that this composite layouter places its parts with.
	/// </summary>
	public q2 a() => circular;
}

public class ah : m1
{
	public void a(int v) => Set("a(int)", v);
	public void c(int v) => Set("c(int)", v);
	public void d(double v) => Set("d(double)", v);
	public void e(bool v) => Set("e(bool)", v);
	public void g(int v) => Set("g(int)", v);
}

public class lf : Kept
{
}

public class kd : lf
{
	public void a(int v) => Set("a(int)", v);
}

public class ps : lf
{
	public void a(bool v) => Set("a(bool)", v);
	public void a(double v) => Set("a(double)", v);
	public void c(bool v) => Set("c(bool)", v);
	public void d(bool v) => Set("d(bool)", v);
}

public class i6 : lf
{
}

public class ot : lf
{
	public void a(bool v) => Set("a(bool)", v);
	public void b(bool v) => Set("b(bool)", v);
}

public class fk : lf
{
	public void a(bool v) => Set("a(bool)", v);
	public void a(int v) => Set("a(int)", v);
	public void c(double v) => Set("c(double)", v);
	public void d(bool v) => Set("d(bool)", v);
}

public class ia : lf
{
	/// <summary>
	/// A graph can be laid out once the stage has a layouter for its reduced parts.
	/// </summary>
	public virtual bool canLayout(ak graph) => Get("a(m1)") != null;

	public void a(m1 v) => Set("a(m1)", v);
	public void a(object v) => Set("a(object)", v);
}
