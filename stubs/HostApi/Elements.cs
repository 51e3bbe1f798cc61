// Stand-in of the host CAD program's API (not the host's code): structural members, floors,
// materials and their types. A member's geometry is the prism of its type's section along its
// analytical curve, built here as the host would give it.
using System;
using System.Collections.Generic;
using Autodesk.Revit.Geometry;
using Autodesk.Revit.Structural;
using Autodesk.Revit.Structural.Enums;
using Autodesk.Revit.Symbols;

namespace Autodesk.Revit.Elements
{
    public class Material : Autodesk.Revit.Element
    {
    }

    public class CompoundStructureLayer
    {
        public double Thickness { get; set; }
        public Material Material { get; set; }
    }

    public class CompoundStructure
    {
        public List<CompoundStructureLayer> Layers { get; } = new List<CompoundStructureLayer>();
    }

    public class Floor : Autodesk.Revit.Element
    {
        /// <summary>
        /// A floor on the outline through the given corners, in order.
        /// </summary>
        public Floor(FloorType floorType, params XYZ[] corners)
        {
            FloorType = floorType;
            Name = floorType.Name;
            AnalyticalModel = new AnalyticalModelFloor();
            for (int i = 0; i < corners.Length; i++)
                AnalyticalModel.Curves.Add(new Curve(corners[i], corners[(i + 1) % corners.Length]));
        }

        public FloorType FloorType { get; }
        public AnalyticalModelFloor AnalyticalModel { get; }
    }

    public class FamilyInstance : Autodesk.Revit.Element
    {
        /// <summary>
        /// A member of the given type from start to end (model points).
        /// </summary>
        public FamilyInstance(FamilySymbol symbol, StructuralType structuralType, XYZ start, XYZ end)
        {
            Symbol = symbol;
            Name = symbol.Name;
            StructuralType = structuralType;
            Profile sweptProfile = new Profile();
            foreach (XYZ[] loop in symbol.SectionLoops)
                for (int i = 0; i < loop.Length; i++)
                    sweptProfile.Curves.Add(new Curve(loop[i], loop[(i + 1) % loop.Length]));
            AnalyticalModel = new AnalyticalModelFrame(new Curve(start, end), sweptProfile);
        }

        public FamilySymbol Symbol { get; }
        public StructuralType StructuralType { get; }
        public Autodesk.Revit.Structural.Enums.Material Material { get; set; }
        public Location Location { get; set; }
        public AnalyticalModelFrame AnalyticalModel { get; }

        /// <summary>
        /// The member's solid in family coordinates (a column's section in XY along Z, a beam's or
        /// brace's section in YZ along X), its start cap first, inside an instance placed on the
        /// analytical curve.
        /// </summary>
        public Autodesk.Revit.Geometry.Element get_Geometry(Options options)
        {
            XYZArray ends = AnalyticalModel.Curve.Tessellate();
            XYZ along = new XYZ(ends[1].X - ends[0].X, ends[1].Y - ends[0].Y, ends[1].Z - ends[0].Z);
            double length = Math.Sqrt(along.X * along.X + along.Y * along.Y + along.Z * along.Z);
            XYZ axis = Unit(along);
            bool column = StructuralType == StructuralType.Column;

            Solid prism = new Solid();
            Face startCap = new Face();
            Face endCap = new Face();
            prism.Faces.Add(startCap);
            prism.Faces.Add(endCap);
            foreach (XYZ[] loop in Symbol.SectionLoops)
            {
                XYZ[] bottom = new XYZ[loop.Length];
                XYZ[] top = new XYZ[loop.Length];
                for (int i = 0; i < loop.Length; i++)
                {
                    bottom[i] = column ? new XYZ(loop[i].X, loop[i].Y, 0.0) : new XYZ(0.0, loop[i].X, loop[i].Y);
                    top[i] = column ? new XYZ(loop[i].X, loop[i].Y, length) : new XYZ(length, loop[i].X, loop[i].Y);
                }
                startCap.EdgeLoops.Add(Loop(bottom));
                endCap.EdgeLoops.Add(Loop(top));
                for (int i = 0; i < loop.Length; i++)
                {
                    int j = (i + 1) % loop.Length;
                    Face side = new Face();
                    side.EdgeLoops.Add(Loop(bottom[i], bottom[j], top[j], top[i]));
                    prism.Faces.Add(side);
                }
            }

            Transform placement;
            if (column)
            {
                LocationPoint point = Location as LocationPoint;
                double rotation = point == null ? 0.0 : point.Rotation;
                XYZ basisX = new XYZ(Math.Cos(rotation), Math.Sin(rotation), 0.0);
                placement = new Transform(ends[0], basisX, Cross(axis, basisX), axis);
            }
            else
            {
                XYZ basisY = Unit(Cross(new XYZ(0.0, 0.0, 1.0), axis));
                placement = new Transform(ends[0], axis, basisY, Cross(axis, basisY));
            }

            Autodesk.Revit.Geometry.Element symbolGeometry = new Autodesk.Revit.Geometry.Element();
            symbolGeometry.Objects.Add(prism);
            Autodesk.Revit.Geometry.Element geometry = new Autodesk.Revit.Geometry.Element();
            geometry.Objects.Add(new Instance { Transform = placement, SymbolGeometry = symbolGeometry });
            return geometry;
        }

        private static EdgeArray Loop(params XYZ[] points)
        {
            EdgeArray loop = new EdgeArray();
            for (int i = 0; i < points.Length; i++)
                loop.Add(new Edge(points[i], points[(i + 1) % points.Length]));
            return loop;
        }

        private static XYZ Cross(XYZ a, XYZ b)
        {
            return new XYZ(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        private static XYZ Unit(XYZ v)
        {
            double length = Math.Sqrt(v.X * v.X + v.Y * v.Y + v.Z * v.Z);
            return new XYZ(v.X / length, v.Y / length, v.Z / length);
        }
    }
}

namespace Autodesk.Revit.Symbols
{
    /// <summary>
    /// A member type: its section as closed loops of points (X, Y in the section's plane), holes
    /// included.
    /// </summary>
    public class FamilySymbol : Autodesk.Revit.Element
    {
        public List<XYZ[]> SectionLoops { get; } = new List<XYZ[]>();
    }

    public class FloorType : Autodesk.Revit.Element
    {
        public Autodesk.Revit.Elements.CompoundStructure CompoundStructure { get; } = new Autodesk.Revit.Elements.CompoundStructure();
    }
}
