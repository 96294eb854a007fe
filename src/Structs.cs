using System.Collections.Generic;

namespace RegionEditor
{
    /// <summary>
    /// A point of the map, in game coordinates.
    /// </summary>
    public struct Point
    {
        public float x;
        public float y;
        public float z;

        public Point(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    /// <summary>
    /// A safe-zone region: a polygon of count points.
    /// </summary>
    public struct RegionStruct
    {
        public int count;
        public List<Point> points;
    }

    /// <summary>
    /// A teleport: start point and size of its area, destination, ids and required level.
    /// </summary>
    public struct TransStruct
    {
        public int idStart, idEnd, levelRequired;
        public Point startPoint, size, endPoint;
    }
}
