using System.Linq;

public class Point3
{
    public int x;
    public int y;
    public int z;

    public Point3(int new_x, int new_y, int new_z)
    {
        x = new_x;
        y = new_y;
        z = new_z;
    }

    /// <summary>
    /// Orders by x alone, so points with equal x compare as 0 whatever their y and z are.
    /// </summary>
    public static int Compare(Point3 p1, Point3 p2)
    {
        if (p1.x == p2.x)
        {
            return 0;
        }
        if (p1.x > p2.x)
        {
            return 1;
        }
        return -1;
    }

    /// <summary>
    /// Negates Compare to give descending x order, e.g. x=2 against x=5 returns 1.
    /// </summary>
    public static int RevCompare(Point3 p1, Point3 p2)
    {
        return -1 * Compare(p1, p2);
    }
}

public struct Way
{
    public Point from;
    public float dist;

    public Way(Point new_from, float new_dist)
    {
        from = new_from;
        dist = new_dist;
    }
}

/// <summary>
/// A tile position. Compared by value, so it can be a Dictionary key.
/// </summary>
public struct Point
{
    public int x;
    public int y;

    public Point(int new_x, int new_y)
    {
        x = new_x;
        y = new_y;
    }

    /// <summary>
    /// True when outside the rectangle; the maxima are inside.
    /// </summary>
    public bool out_of_bounds(int minX, int minY, int maxX, int maxY)
    {
        return x < minX || y < minY || x > maxX || y > maxY;
    }

    /// <summary>
    /// The direction of a step from one point to another, one number for each of the 9 signs of
    /// (dx, dy); steps in the same direction give the same number.
    /// </summary>
    public static int GetDirection(Point from, Point to)
    {
        return (System.Math.Sign(to.x - from.x) + 1) * 3 + System.Math.Sign(to.y - from.y) + 1;
    }

    public static bool operator ==(Point a, Point b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(Point a, Point b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is Point && this == (Point)obj;
    }

    public override int GetHashCode()
    {
        return x * 7919 + y;
    }
}
