// Stand-in of the host CAD program's API (not the host's code): points, polylines, placements and
// the solid of a member as the plug-in walks them. Lengths are in feet.
using System.Collections.Generic;

namespace Autodesk.Revit.Geometry
{
    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    public class XYZArray : List<XYZ>
    {
        public XYZArray(IEnumerable<XYZ> points) : base(points)
        {
        }

        public int Size
        {
            get { return Count; }
        }
    }

    /// <summary>
    /// A curve held as the polyline of its points; tessellating it gives those points.
    /// </summary>
    public class Curve
    {
        private readonly XYZ[] points;

        public Curve(params XYZ[] points)
        {
            this.points = points;
        }

        public XYZArray Tessellate()
        {
            return new XYZArray(points);
        }
    }

    public class Edge : Curve
    {
        public Edge(XYZ start, XYZ end) : base(start, end)
        {
        }
    }

    public class EdgeArray : List<Edge>
    {
    }

    public class Face
    {
        public List<EdgeArray> EdgeLoops { get; } = new List<EdgeArray>();
    }

    public class Profile
    {
        public List<Curve> Curves { get; } = new List<Curve>();
    }

    public class GeometryObject
    {
    }

    public class GeometryObjectArray : List<GeometryObject>
    {
        public int Size
        {
            get { return Count; }
        }
    }

    public class Element : GeometryObject
    {
        public GeometryObjectArray Objects { get; } = new GeometryObjectArray();
    }

    public class Solid : GeometryObject
    {
        public List<Face> Faces { get; } = new List<Face>();
    }

    /// <summary>
    /// A family's geometry placed in the model: SymbolGeometry is in family coordinates and
    /// Transform takes it to model coordinates.
    /// </summary>
    public class Instance : GeometryObject
    {
        public Transform Transform { get; set; }
        public Element SymbolGeometry { get; set; }
    }

    public class Options
    {
    }

    /// <summary>
    /// A rigid placement: an origin and three orthonormal axes.
    /// </summary>
    public class Transform
    {
        public Transform(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        public XYZ Origin { get; }
        public XYZ BasisX { get; }
        public XYZ BasisY { get; }
        public XYZ BasisZ { get; }

        public static Transform Identity
        {
            get { return new Transform(new XYZ(0, 0, 0), new XYZ(1, 0, 0), new XYZ(0, 1, 0), new XYZ(0, 0, 1)); }
        }

        public Transform Inverse
        {
            get
            {
                // The axes are orthonormal, so the inverse rotation is the transposed one.
                Transform rotation = new Transform(new XYZ(0, 0, 0),
                    new XYZ(BasisX.X, BasisY.X, BasisZ.X),
                    new XYZ(BasisX.Y, BasisY.Y, BasisZ.Y),
                    new XYZ(BasisX.Z, BasisY.Z, BasisZ.Z));
                XYZ origin = Origin;
                XYZ moved = rotation.OfPoint(ref origin);
                return new Transform(new XYZ(-moved.X, -moved.Y, -moved.Z), rotation.BasisX, rotation.BasisY, rotation.BasisZ);
            }
        }

        public XYZ OfPoint(ref XYZ point)
        {
            return new XYZ(
                Origin.X + point.X * BasisX.X + point.Y * BasisY.X + point.Z * BasisZ.X,
                Origin.Y + point.X * BasisX.Y + point.Y * BasisY.Y + point.Z * BasisZ.Y,
                Origin.Z + point.X * BasisX.Z + point.Y * BasisY.Z + point.Z * BasisZ.Z);
        }
    }
}
