// Stand-in of the host CAD program's API (not the host's code): the analytical model of members
// and floors, and the structural enumerations.
using System.Collections.Generic;
using Autodesk.Revit.Geometry;

namespace Autodesk.Revit.Structural
{
    public class AnalyticalModelFrame
    {
        public AnalyticalModelFrame(Curve curve, Profile sweptProfile)
        {
            Curve = curve;
            Profile = new AnalyticalModelProfile { SweptProfile = sweptProfile };
        }

        /// <summary>
        /// The member's analytical line, from its start to its end.
        /// </summary>
        public Curve Curve { get; }
        public AnalyticalModelProfile Profile { get; set; }

        /// <summary>
        /// The rigid links at the start (0) and at the end (1); null where there is none.
        /// </summary>
        public Curve[] RigidLinks { get; } = new Curve[2];

        public Curve get_RigidLink(int end)
        {
            return RigidLinks[end];
        }
    }

    public class AnalyticalModelProfile
    {
        public Profile SweptProfile { get; set; }
    }

    public class AnalyticalModelFloor
    {
        /// <summary>
        /// The outline's sides, each starting at one corner.
        /// </summary>
        public List<Curve> Curves { get; } = new List<Curve>();
    }
}

namespace Autodesk.Revit.Structural.Enums
{
    public enum StructuralType { Beam, Brace, Column }

    public enum Material { Concrete, Steel }
}
