using System;
using System.IO;
using Autodesk.Revit;
using Autodesk.Revit.Elements;
using Autodesk.Revit.Geometry;
using Autodesk.Revit.Parameters;
using Autodesk.Revit.Structural.Enums;
using Autodesk.Revit.Symbols;
using ExampleHost;
using Revit.SDK.Samples.DolwinExport.CS;
using Xunit;

namespace DolwinExport.Tests
{
    public class SezioTests
    {
        /// <summary>
        /// The catalogue is looked up under the test output folder.
        /// </summary>
        static readonly string Catalogue = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DolmenWin", "progra", "profili");

        /// <summary>
        /// A member with the given section loops (cm), 3 m long.
        /// </summary>
        public static FamilyInstance Member(string name, StructuralType type, params XYZ[][] loops)
        {
            FamilySymbol symbol = new FamilySymbol { Name = name };
            symbol.SectionLoops.AddRange(loops);
            // Columns run along z and beams along x, 300 cm each.
            XYZ end = type == StructuralType.Column ? SampleModel.Point(0, 0, 300) : SampleModel.Point(300, 0, 0);
            return new FamilyInstance(symbol, type, SampleModel.Point(0, 0, 0), end);
        }

        static DolwinSezio Section(FamilyInstance member, ref double angle, string catalogue = null)
        {
            DolwinSezio sezio = new DolwinSezio(1);
            Assert.True(DolwinSezio.FromRevit(member, member.get_Geometry(new Options()), member.AnalyticalModel, 0, ref sezio, ref angle, catalogue ?? Catalogue));
            return sezio;
        }

        static DolwinSezio Section(string name, params XYZ[][] loops)
        {
            double angle = 0.0;
            return Section(Member(name, StructuralType.Column, loops), ref angle);
        }

        static XYZ[] Circle(double radius)
        {
            // The 72 points are 5° apart. Points 0 and 36 fall exactly on ±radius, so the width
            // comes out exact, while other measures only approximate the circle.
            XYZ[] loop = new XYZ[72];
            for (int i = 0; i < 72; i++)
                loop[i] = SampleModel.Point(radius * Math.Cos(i * Math.PI / 36), radius * Math.Sin(i * Math.PI / 36), 0);
            return loop;
        }

        [Fact]
        public void RecognisesRectangleCircleAndTube()
        {
            DolwinSezio rect = Section("Pilastro", SampleModel.Rectangle(30, 50));
            Assert.Equal(new object[] { "R", 30.0, 50.0, 1500.0 }, new object[] { rect.tipo, rect.larg, rect.alte, rect.ar1 });
            DolwinSezio circle = Section("Tondo", Circle(10));
            Assert.Equal("O", circle.tipo);
            Assert.Equal(20.0, circle.larg);
            // both loops run the same way: Pievuo finds the hole and turns it
            DolwinSezio tube = Section("Tubo", Circle(10), Circle(8));
            Assert.Equal("H", tube.tipo);
            // The inner loop is a polygon, so its diameter of 16 is checked to one decimal only.
            Assert.Equal(16.0, tube.alte, 1);
        }

        [Fact]
        public void TakesTheOutlineFromTheAnalyticalProfileWithoutASolid()
        {
            FamilyInstance member = Member("Pilastro", StructuralType.Column, SampleModel.Rectangle(30, 50));
            DolwinSezio sezio = new DolwinSezio(1);
            double angle = 0.0;
            Assert.True(DolwinSezio.FromRevit(member, new Autodesk.Revit.Geometry.Element(), member.AnalyticalModel, 0, ref sezio, ref angle, Catalogue));
            Assert.Equal(new object[] { "R", 30.0, 50.0 }, new object[] { sezio.tipo, sezio.larg, sezio.alte });
            // An empty geometry element still succeeds from the analytical profile, but null
            // geometry makes FromRevit fail.
            Assert.False(DolwinSezio.FromRevit(member, null, member.AnalyticalModel, 0, ref sezio, ref angle, Catalogue));
        }

        [Fact]
        public void RecognisesTBothWaysUpAndLWithItsAngle()
        {
            double angle = 0.0;
            DolwinSezio top = Section(Member("T", StructuralType.Column, SampleModel.Outline(0, 50, 40, 50, 40, 40, 25, 40, 25, 0, 15, 0, 15, 40, 0, 40)), ref angle);
            Assert.Equal(new object[] { "T", 40.0, 50.0, 10.0, 10.0, 0.0 }, new object[] { top.tipo, top.larg, top.alte, top.s1, top.s2, angle });
            DolwinSezio bottom = Section(Member("T", StructuralType.Column, SampleModel.Outline(0, 0, 40, 0, 40, 10, 25, 10, 25, 50, 15, 50, 15, 10, 0, 10)), ref angle);
            Assert.Equal(new object[] { "T", 10.0, 10.0, 180.0 }, new object[] { bottom.tipo, bottom.s1, bottom.s2, angle });

            // angle still holds 180 from the T above, so expecting 0 here shows FromRevit
            // overwrites it rather than adding to it.
            DolwinSezio l0 = Section(Member("L", StructuralType.Column, SampleModel.Outline(0, 0, 30, 0, 30, 5, 5, 5, 5, 40, 0, 40)), ref angle);
            Assert.Equal(new object[] { "L", 30.0, 40.0, 0.0 }, new object[] { l0.tipo, l0.larg, l0.alte, angle });
            DolwinSezio l90 = Section(Member("L", StructuralType.Column, SampleModel.Outline(0, 0, 30, 0, 30, 40, 25, 40, 25, 5, 0, 5)), ref angle);
            // With the legs the other way round, width and height swap to 40×30 and the angle
            // reports 90.
            Assert.Equal(new object[] { "L", 40.0, 30.0, 90.0 }, new object[] { l90.tipo, l90.larg, l90.alte, angle });
        }

        [Fact]
        public void TurnsABeamSectionByItsRotationParameter()
        {
            FamilyInstance beam = Member("Trave", StructuralType.Beam, SampleModel.Rectangle(30, 60));
            Parameter rotation = new Parameter("Rotazione sezione", StorageType.Double, Math.PI / 2);
            rotation.Definition.ParameterType = ParameterType.Angle;
            rotation.Definition.ParameterGroup = BuiltInParameterGroup.PG_GEOMETRY;
            beam.Parameters.Add(rotation);
            double angle = 0.0;
            DolwinSezio sezio = Section(beam, ref angle);
            // A quarter-turn on a 30×60 beam swaps width and height.
            Assert.Equal(new object[] { "R", 60.0, 30.0 }, new object[] { sezio.tipo, sezio.larg, sezio.alte });
        }

        [Fact]
        public void MatchesSteelProfilesOfTheCatalogue()
        {
            double angle = 0.0;
            FamilyInstance tube = Member("CHS", StructuralType.Column, Circle(5.715), Circle(5.215));
            tube.Material = Autodesk.Revit.Structural.Enums.Material.Steel;
            DolwinSezio chs = Section(tube, ref angle);
            // Radii 5.715 and 5.215 give diameters 11.43 and 10.43, so the name's 114.3x5 is ten
            // times the outer diameter and the 0.5 wall.
            Assert.Equal(new object[] { "P_TUBO114.3x5", 10.43 }, new object[] { chs.tipo, Math.Round(chs.alte, 2) });

            // an unequal-leg angle: both inertias come from the catalogue
            string catalogue = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // The third and fifth numbers after the name are the ones expected in iner3 (141.52)
            // and iner2 (24.02).
            File.WriteAllText(catalogue, "LD 100x50x10 14.0 141.52 0 24.02 0 0 0 0 0 0 100 50 10 10 10 8 4\n");
            FamilyInstance angleMember = Member("L", StructuralType.Column, SampleModel.Outline(0, 0, 5, 0, 5, 1, 1, 1, 1, 10, 0, 10));
            angleMember.Material = Autodesk.Revit.Structural.Enums.Material.Steel;
            DolwinSezio ld = Section(angleMember, ref angle, catalogue);
            Assert.Equal(new object[] { "P_LD100x50x10", 141.52, 24.02, 0.0 }, new object[] { ld.tipo, ld.iner3, ld.iner2, angle });
        }

        [Fact]
        public void KeepsAGenericSectionInTheJobArchive()
        {
            DolwinSezio box = Section("Scatolare 40x60", SampleModel.Rectangle(40, 60), SampleModel.Rectangle(30, 50));
            // Spaces in the name become underscores behind a U_ prefix, and the area is 40·60 −
            // 30·50 = 900.
            Assert.Equal(new object[] { "U_Scatolare_40x60", 900.0, 1.0 }, new object[] { box.tipo, Math.Round(box.ar1, 6), box.iner1 });

            string job = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(job);
            // A fresh job folder holds no archive yet, so the lookup must fail before the first
            // save.
            Assert.False(box.InLocalArchive(job));
            box.SaveLocal(job);
            Assert.True(box.InLocalArchive(job));
            // same name, width and area, another height
            box.alte = 120.0;
            Assert.False(box.InLocalArchive(job));
            box.SaveLocal(job);
            Assert.True(box.InLocalArchive(job));
            // The first line of sezio_ut counts the entries. A changed height adds a second entry
            // instead of replacing the first.
            Assert.Equal("2", File.ReadAllLines(Path.Combine(job, "sezio_ut"))[0]);

            // the hole's edges come in another order, so some go in front of its first point
            FamilyInstance member = Member("Scatolare", StructuralType.Column, SampleModel.Rectangle(40, 60), SampleModel.Rectangle(30, 50));
            Autodesk.Revit.Geometry.Element geometry = member.get_Geometry(new Options());
            Solid prism = (Solid)((Instance)geometry.Objects[0]).SymbolGeometry.Objects[0];
            // The hole loop is reordered on both faces, and the next assertions expect the same
            // 40×60 outline and 900 area as before.
            prism.Faces[0].EdgeLoops[1].Reverse(1, 3);
            prism.Faces[1].EdgeLoops[1].Reverse(1, 3);
            double angle = 0.0;
            Assert.True(DolwinSezio.FromRevit(member, geometry, member.AnalyticalModel, 0, ref box, ref angle, Catalogue));
            Assert.Equal(new object[] { 40.0, 60.0, 900.0 }, new object[] { box.larg, box.alte, Math.Round(box.ar1, 6) });
        }

        [Theory]
        [InlineData("R", 30, 50, 0, 0, 0, 0, 1500, 112500, 312500)]
        [InlineData("O", 10, 0, 0, 0, 0, 0, 78.54, 490.87, 490.87)]
        [InlineData("H", 10, 6, 0, 0, 0, 0, 50.27, 427.26, 427.26)]
        [InlineData("T", 40, 50, 10, 10, 0, 0, 800, 56666.67, 181666.67)]
        [InlineData("I", 10, 20, 10, 0.85, 0.56, 0.85, 27.248, 141.93, 1845.59)]
        [InlineData("L", 30, 40, 5, 5, 0, 0, 325, 24234.78, 50484.78)]
        [InlineData("C", 10, 20, 1, 7, 1, 1, 38, 360.01, 2292.67)]
        [InlineData("B", 40, 60, 5, 5, 5, 5, 900, 207500, 407500)]
        public void CalgeoGivesAreaAndInertias(string tipo, double larg, double alte, double s1, double s2, double s3, double s4, double area, double iner2, double iner3)
        {
            DolwinSezio sezio = new DolwinSezio(1) { tipo = tipo, larg = larg, alte = alte, s1 = s1, s2 = s2, s3 = s3, s4 = s4 };
            sezio.Calgeo();
            // For the B row, the area is 40·60 − 30·50 = 900. Its inertias are (60·40³ −
            // 50·30³)/12 = 207500 and (40·60³ − 30·50³)/12 = 407500.
            Assert.Equal(area, sezio.ar1, 1);
            Assert.Equal(iner2, sezio.iner2, 1);
            Assert.Equal(iner3, sezio.iner3, 1);
        }

        [Fact]
        public void TorsionConstants()
        {
            Assert.Equal(1408.31, DolwinSezio.Fjtors(10, 10), 2);
            // The argument order must not change the result, and a zero side gives zero.
            Assert.Equal(DolwinSezio.Fjtors(20, 10), DolwinSezio.Fjtors(10, 20));
            Assert.Equal(0.0, DolwinSezio.Fjtors(0, 5));
            DolwinSezio box = new DolwinSezio(1) { tipo = "B", larg = 40, alte = 60, s1 = 5, s2 = 5, s3 = 5, s4 = 5 };
            box.Calgeo();
            Assert.Equal(411736.1, box.iner1, 1);
            DolwinSezio tondo = new DolwinSezio(1) { tipo = "O", larg = 10 };
            tondo.Calgeo();
            // A solid round of diameter 10 gives π·10⁴/32 ≈ 981.75.
            Assert.Equal(981.75, tondo.iner1, 2);
        }

        [Fact]
        public void InerziGivesCentroidAndCentralInertias()
        {
            // right triangle, legs 6 along x and 3 along y, traced clockwise and closed
            double area = 0, xbar = 0, ybar = 0, jx = 0, jy = 0;
            // The count is 3 edges, and each array carries 4 points with the first repeated at the
            // end. The expected values work out as area 6·3/2 = 9, centroid (6/3, 3/3) = (2, 1),
            // jx = 6·3³/36 = 4.5 and jy = 3·6³/36 = 18.
            DolwinSezio.inerzi(3, new double[] { 0, 0, 6, 0 }, new double[] { 0, 3, 0, 0 }, ref area, ref xbar, ref ybar, ref jx, ref jy);
            Assert.Equal(new[] { 9.0, 2.0, 1.0, 4.5, 18.0 }, new[] { area, xbar, ybar, jx, jy }, new Tolerance(1e-9));
        }
    }
}
