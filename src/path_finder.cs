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
