namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// The edges of a rounded theme rectangle: l/t/r/b for left, top, right, bottom; 0 the edge
    /// itself, 1 the Bezier control point, 2 where the corner curve ends.
    /// </summary>
    public class PortalThemeArea
    {
        public float l0, l1, l2, t0, t1, t2, r0, r1, r2, b0, b1, b2;
    }

    /// <summary>A property name with its PropertyOrder value, sorted by the value.</summary>
    public class PropertyOrderPair : System.IComparable
    {
        public PropertyOrderPair(string name, int order) { Name = name; Order = order; }

        public string Name { get; }
        public int Order { get; }

        public int CompareTo(object obj) => Order.CompareTo(((PropertyOrderPair)obj).Order);
    }
}
