// Example host: a stand-in for the host CAD program (not its code). It does the host's part and no
// more: it makes the application with a sample model over the stand-in host API and calls the
// plug-in's command, which opens the export dialog.
using System;
using Autodesk.Revit;
using Autodesk.Revit.Elements;
using Autodesk.Revit.Geometry;
using Autodesk.Revit.Parameters;
using Autodesk.Revit.Structural.Enums;
using Autodesk.Revit.Symbols;
using Material = Autodesk.Revit.Elements.Material;

namespace ExampleHost
{
    public static class Program
    {
        [STAThread]
        public static int Main()
        {
            ExternalCommandData commandData = new ExternalCommandData
            {
                Application = new Autodesk.Revit.Application { ActiveDocument = SampleModel.Create() }
            };
            string message = "";
            IExternalCommand.Result result = new Revit.SDK.Samples.DolwinExport.CS.DolwinExport().Execute(commandData, ref message, new ElementSet());
            Console.WriteLine(result + " " + message);
            return result == IExternalCommand.Result.Succeeded ? 0 : 1;
        }
    }

    /// <summary>
    /// The sample model: two concrete columns 3 m high, a concrete beam joining their tops, a steel
    /// brace with an IPE 200 outline and one floor on the columns' tops. Values are in the host's
    /// internal units (feet; stresses in kg/(ft s2), unit weights in kg/(ft2 s2)).
    /// </summary>
    public static class SampleModel
    {
        public static Document Create()
        {
            Document doc = new Document();
            Material concrete = doc.Add(NewMaterial("Calcestruzzo C25/30", 1, 30000.0, 0.2, 12500.0, 1.0e-5, 25000.0));
            Material steel = doc.Add(NewMaterial("Acciaio S275", 2, 210000.0, 0.3, 80769.0, 1.2e-5, 78500.0));

            FamilySymbol columnType = doc.Add(new FamilySymbol { Name = "Pilastro 30x50" });
            columnType.SectionLoops.Add(Rectangle(30.0, 50.0));
            FamilySymbol beamType = doc.Add(new FamilySymbol { Name = "Trave 30x60" });
            beamType.SectionLoops.Add(Rectangle(30.0, 60.0));
            FamilySymbol braceType = doc.Add(new FamilySymbol { Name = "IPE 200" });
            braceType.SectionLoops.Add(IOutline(20.0, 10.0, 0.56, 0.85));

            for (int i = 0; i < 2; i++)
            {
                FamilyInstance column = doc.Add(new FamilyInstance(columnType, StructuralType.Column, Point(500.0 * i, 0.0, 0.0), Point(500.0 * i, 0.0, 300.0)));
                column.Location = new LocationPoint { Rotation = 0.0 };
                SetMember(column, concrete, Autodesk.Revit.Structural.Enums.Material.Concrete, -1001538, new int[12]);
            }
            FamilyInstance beam = doc.Add(new FamilyInstance(beamType, StructuralType.Beam, Point(0.0, 0.0, 300.0), Point(500.0, 0.0, 300.0)));
            // the beam is hinged about its strong axis at both ends
            SetMember(beam, concrete, Autodesk.Revit.Structural.Enums.Material.Concrete, -1001517, new int[] { 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1 });
            FamilyInstance brace = doc.Add(new FamilyInstance(braceType, StructuralType.Brace, Point(0.0, 0.0, 0.0), Point(500.0, 0.0, 300.0)));
            SetMember(brace, steel, Autodesk.Revit.Structural.Enums.Material.Steel, -1001517, new int[12]);

            FloorType floorType = doc.Add(new FloorType { Name = "Solaio 20" });
            floorType.CompoundStructure.Layers.Add(new CompoundStructureLayer { Thickness = 20.0 / 30.48, Material = concrete });
            doc.Add(new Floor(floorType, Point(0.0, 0.0, 300.0), Point(500.0, 0.0, 300.0), Point(500.0, 400.0, 300.0), Point(0.0, 400.0, 300.0)));
            return doc;
        }

        /// <summary>
        /// A material of the given type (1 concrete, 2 steel) from moduli in MPa, a unit weight in
        /// N/m3.
        /// </summary>
        public static Material NewMaterial(string name, int type, double young, double poisson, double shear, double expansion, double unitWeight)
        {
            Material material = new Material { Name = name };
            material.Parameters.Add(new Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_BEHAVIOR, StorageType.Integer, 0));
            material.Parameters.Add(new Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_TYPE, StorageType.Integer, type));
            material.Parameters.Add(new Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_YOUNG_MOD1, StorageType.Double, young * 1.0e6 * 0.3048));
            material.Parameters.Add(new Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_POISSON_MOD1, StorageType.Double, poisson));
            material.Parameters.Add(new Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_SHEAR_MOD1, StorageType.Double, shear * 1.0e6 * 0.3048));
            material.Parameters.Add(new Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_EXP_COEFF1, StorageType.Double, expansion));
            material.Parameters.Add(new Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_UNIT_WEIGHT, StorageType.Double, unitWeight * 0.3048 * 0.3048));
            return material;
        }

        /// <summary>
        /// The member's material, its section rotation (0) and its twelve release flags, whose
        /// built-in ids run down from firstRelease.
        /// </summary>
        public static void SetMember(FamilyInstance member, Material material, Autodesk.Revit.Structural.Enums.Material kind, int firstRelease, int[] releases)
        {
            member.Material = kind;
            member.Parameters.Add(new Parameter("Materiale strutturale", StorageType.Element, material.Id));
            Parameter rotation = new Parameter("Rotazione sezione", StorageType.Double, 0.0);
            rotation.Definition.ParameterType = ParameterType.Angle;
            rotation.Definition.ParameterGroup = BuiltInParameterGroup.PG_GEOMETRY;
            member.Parameters.Add(rotation);
            for (int i = 0; i < 12; i++)
                member.Parameters.Add(new Parameter((BuiltInParameter)(firstRelease - i), StorageType.Integer, releases[i]));
        }

        /// <summary>
        /// A model point from centimetres.
        /// </summary>
        public static XYZ Point(double x, double y, double z)
        {
            return new XYZ(x / 30.48, y / 30.48, z / 30.48);
        }

        /// <summary>
        /// A section outline centred on the origin, from centimetres.
        /// </summary>
        public static XYZ[] Outline(params double[] xy)
        {
            XYZ[] loop = new XYZ[xy.Length / 2];
            for (int i = 0; i < loop.Length; i++) loop[i] = Point(xy[2 * i], xy[2 * i + 1], 0.0);
            return loop;
        }

        public static XYZ[] Rectangle(double width, double height)
        {
            return Outline(-width / 2, -height / 2, width / 2, -height / 2, width / 2, height / 2, -width / 2, height / 2);
        }

        /// <summary>
        /// A doubly symmetric I outline: height, flange width, web and flange thickness.
        /// </summary>
        public static XYZ[] IOutline(double h, double b, double tw, double tf)
        {
            double y = h / 2 - tf;
            return Outline(-b / 2, -h / 2, b / 2, -h / 2, b / 2, -y, tw / 2, -y, tw / 2, y, b / 2, y,
                           b / 2, h / 2, -b / 2, h / 2, -b / 2, y, -tw / 2, y, -tw / 2, -y, -b / 2, -y);
        }
    }
}
