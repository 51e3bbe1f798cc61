/*
 * Property records for frames and shells, each derived from DolwinSchedaProp: an orientation
 * angle, twelve end values, two end lengths and a thickness record. Every class pairs WriteToFile
 * with ReadFromFile, so a written record reads back line for line in the same order. Equals uses a
 * per-class tolerance, so near-identical records compare equal. Copy takes the values but leaves
 * the private nome. The static FromRevit methods fill a caller-supplied instance from a Revit
 * element and overwrite its values.
 */
using System;
using Autodesk.Revit.Elements;
using Autodesk.Revit.Structural;
using Autodesk.Revit.Structural.Enums;
using Autodesk.Revit.Geometry;
using Autodesk.Revit.Parameters;
using Autodesk.Revit;

namespace Revit.SDK.Samples.DolwinExport.CS
{
    public class DolwinOrient : DolwinSchedaProp
    {
        /// <summary>
        /// Kept from the constructor; Copy, Equals and the file methods never touch it.
        /// </summary>
        private Int32 nome;
        public double angolo;

        public DolwinOrient(Int32 idori)
        {
            nome = idori;
            angolo = 0.0;
        }

        public override void Copy(DolwinSchedaProp ori1)
        {
            DolwinOrient _ori1 = ori1 as DolwinOrient;
            angolo = _ori1.angolo;
        }

        /// <summary>
        /// Returns false for null or for an argument that is not a DolwinOrient.
        /// </summary>
        public override bool Equals(DolwinSchedaProp ori1)
        {
            DolwinOrient _ori1 = ori1 as DolwinOrient;
            if (_ori1 == null)
                return false;
            // Angles within 0.001 count as equal, e.g. 30.0 and 30.0005.
            if (Math.Abs(angolo - _ori1.angolo) > 0.001)
                return false;
            return true;
        }

        public override void ReadFromFile(System.IO.StreamReader sr)
        {
            String line;
            line = sr.ReadLine();
            // Reads exactly one line, the one WriteToFile writes; both parse and format with the
            // current culture.
            angolo = Convert.ToDouble(line);
        }


        public override void WriteToFile(System.IO.StreamWriter sw)
        {
            // The general format writes the shortest form, e.g. 90 rather than 90.0.
            sw.WriteLine("{0:g}", angolo);
        }


        /// <summary>
        /// Sets ori.angolo from the element's structural type and adds anglebase. Only the field is
        /// assigned, so ori must already exist; the method always returns true.
        /// </summary>
        public static bool FromRevit(FamilyInstance m, double anglebase, ref DolwinOrient ori)
        {
            Double A;
            ori.angolo = 0.0;

            if (m.StructuralType == StructuralType.Column)
            {
                LocationPoint p = m.Location as LocationPoint;
                A = p == null ? 0.0 : p.Rotation;
                // Columns take the placement rotation plus 90 degrees; e.g. a rotation giving 30
                // becomes 120. A slanted column has no placement point and takes no rotation.
                ori.angolo = 90 + RvtToDolUnit.Angle(A);
            }
            else
                if (m.StructuralType == StructuralType.Beam ||
                    m.StructuralType == StructuralType.Brace)
                {
                    // Takes the first double-valued angle parameter in the geometry group,
                    // negated; e.g. a value converting to 20 gives -20. Types other than column,
                    // beam and brace keep 0 before anglebase is added.
                    foreach (Parameter par in m.Parameters)
                        if ((par.Definition.ParameterType == ParameterType.Angle) &&
                            (par.StorageType == StorageType.Double))
                        {
                            if (par.Definition.ParameterGroup == BuiltInParameterGroup.PG_GEOMETRY)
                            {
                                A = par.AsDouble();
                                ori.angolo = -RvtToDolUnit.Angle(A);
                                break;
                            }
                        }
                }
            // anglebase is added after the per-type angle, e.g. -20 plus 90 gives 70, before the
            // reduction below.
            ori.angolo += anglebase;
            // 180 is subtracted while the angle is above 180: 270 becomes 90, 390 becomes 30, while
            // values below 180 plus the small tolerance are left unchanged.
            while (ori.angolo - 180.0 > 0.0001)
                ori.angolo -= 180.0;
            return true;
        }
    }

    public class DolwinRelease : DolwinSchedaProp
    {
        private Int32 nome;
        /// <summary>
        /// Two rows of six integers. Invert swaps the rows, and FromRevit fills each slot with 0 or
        /// 100.
        /// </summary>
        public Int32[][] svincolo;
        public DolwinRelease(Int32 idsvi)
        {
            nome = idsvi;
            // Both rows start at 0, so a fresh record equals any other all-zero record.
            svincolo = new Int32[2][];
            svincolo[0] = new Int32[6];
            svincolo[1] = new Int32[6];
            for (Int32 i = 0; i < 6; i++)
                svincolo[0][i] = svincolo[1][i] = 0;
        }

        /// <summary>
        /// Copies all twelve values into this instance's own arrays, so later changes to the source
        /// do not show here.
        /// </summary>
        public override void Copy(DolwinSchedaProp svi1)
        {
            DolwinRelease _svi1 = svi1 as DolwinRelease;
            for (Int32 i = 0; i < 6; i++)
            {
                svincolo[0][i] = _svi1.svincolo[0][i];
                svincolo[1][i] = _svi1.svincolo[1][i];
            }
        }

        public override bool Equals(DolwinSchedaProp svi1)
        {
            // Two records with -100 in the first slot, or both with -50, compare equal whatever
            // their other eleven values are. Otherwise all twelve values must match exactly.
            DolwinRelease _svi1 = svi1 as DolwinRelease;

            // matrice
            if (_svi1.svincolo[0][0] == -100 && svincolo[0][0] == -100)
                return true;
            // TrussColumn
            if (_svi1.svincolo[0][0] == -50 && svincolo[0][0] == -50)
                return true;

            for (Int32 i = 0; i < 2; i++)
                for (Int32 j = 0; j < 6; j++)
                    if (_svi1.svincolo[i][j] != svincolo[i][j])
                        return false;
            return true;
        }

        public override void ReadFromFile(System.IO.StreamReader sr)
        {
            String line;

            // Expects one line of twelve tokens, row 0 then row 1, so token 6*i+j fills
            // svincolo[i][j]; e.g. token 7 is svincolo[1][1]. Fewer than twelve tokens throws.
            line = sr.ReadLine();
            String[] numbers = line.Split(DolRead.delChars, StringSplitOptions.RemoveEmptyEntries);
            for (Int32 i = 0; i < 2; i++)
                for (Int32 j = 0; j < 6; j++)
                    svincolo[i][j] = Convert.ToInt32(numbers[6 * i + j]);
        }


        public override void WriteToFile(System.IO.StreamWriter sw)
        {
            // Writes the twelve values on one line in the order ReadFromFile expects.
            sw.WriteLine("{0:d}  {1:d}  {2:d}  {3:d}  {4:d}  {5:d}  {6:d}  {7:d}  {8:d}  {9:d}  {10:d}  {11:d}", 
                svincolo[0][0],
                svincolo[0][1],
                svincolo[0][2],
                svincolo[0][3],
                svincolo[0][4],
                svincolo[0][5],
                svincolo[1][0],
                svincolo[1][1],
                svincolo[1][2],
                svincolo[1][3],
                svincolo[1][4],
                svincolo[1][5]	);
        }


        /// <summary>
        /// Clears all twelve slots, then reads twelve integer parameters by numeric id: one set for
        /// columns and another for every other type. Any nonzero value becomes 100 and zero stays
        /// 0, so this never produces the -100 or -50 markers that Equals checks. Always returns
        /// true.
        /// </summary>
        public static bool FromRevit(FamilyInstance m, ref DolwinRelease svi)
        {
            for (Int32 i = 0; i < 2; i++)
                for (Int32 j = 0; j < 6; j++)
                    svi.svincolo[i][j] = 0;

            if (m.StructuralType == StructuralType.Column)
            {
                svi.svincolo[0][0] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001544)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[0][1] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001545)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[0][2] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001546)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[0][3] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001547)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[0][4] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001548)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[0][5] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001549)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[1][0] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001538)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[1][1] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001539)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[1][2] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001540)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[1][3] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001541)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[1][4] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001542)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[1][5] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001543)).AsInteger() == 0 ? 0 : 100;
                return true;
            }
            else
            {
                svi.svincolo[0][0] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001517)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[0][1] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001518)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[0][2] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001519)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[0][3] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001520)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[0][4] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001521)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[0][5] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001522)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[1][0] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001523)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[1][1] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001524)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[1][2] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001525)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[1][3] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001526)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[1][4] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001527)).AsInteger() == 0 ? 0 : 100;
                svi.svincolo[1][5] = m.get_Parameter((Autodesk.Revit.Parameters.BuiltInParameter)(-1001528)).AsInteger() == 0 ? 0 : 100;
                return true;
            }
        }


        /// <summary>
        /// Swaps row 0 and row 1 slot by slot; e.g. rows {100,0,0,0,0,0} and {0,0,0,0,0,100} trade
        /// places.
        /// </summary>
        public void Invert()
        {
            for (Int32 i = 0; i < 6; i++)
            {
                Int32 temp = svincolo[0][i];
                svincolo[0][i] = svincolo[1][i];
                svincolo[1][i] = temp;
            }
        }

    }

    public class DolwinEstreRig : DolwinSchedaProp
    {
        Int32 nome;

        /// <summary>
        /// The two end values. FromRevit either leaves both at 0 or sets estrini to the -100
        /// marker.
        /// </summary>
        public double estrini;
        public double estrfin;

        public DolwinEstreRig(Int32 idestre)
        {
            nome = idestre;
            estrini = estrfin = 0.0;
        }

        public override void Copy(DolwinSchedaProp estre1)
        {
            DolwinEstreRig _estre1 = estre1 as DolwinEstreRig;
            estrini = _estre1.estrini;
            estrfin = _estre1.estrfin;
        }

        public override bool Equals(DolwinSchedaProp estre1)
        {
            // Returns false for null or for an argument that is not a DolwinEstreRig.
            DolwinEstreRig _estre1 = estre1 as DolwinEstreRig;
            if (_estre1 == null)
                return false;
            // Ends within 0.1 count as equal, e.g. 2.05 and 2.1.
            if (Math.Abs(estrini - _estre1.estrini) > 0.1)	return false;
            if (Math.Abs(estrfin - _estre1.estrfin) > 0.1)	return false;
            return true;
        }

        public override void ReadFromFile(System.IO.StreamReader sr)
        {
            String line;
            line = sr.ReadLine();

            // Expects one line with at least two tokens, start value first, as WriteToFile writes
            // them.
            String[] numbers = line.Split(DolRead.delChars, StringSplitOptions.RemoveEmptyEntries);
            estrini = Convert.ToDouble(numbers[0]);
            estrfin = Convert.ToDouble(numbers[1]);
        }


        public override void WriteToFile(System.IO.StreamWriter sw)
        {
            sw.WriteLine("{0:g}       {1:g}", estrini, estrfin);
        }


        /// <summary>
        /// Returns false only when frame is null or a rigid link does not tessellate to exactly two
        /// points. In every other case it returns true, with both ends at 0 unless a link matches.
        /// </summary>
        public static bool FromRevit(StructuralType tipo, AnalyticalModelFrame frame, XYZArray tratto, ref DolwinEstreRig estre)
        {
            estre.estrini = estre.estrfin = 0.0;

            if (frame == null) return false;

            // Non-beam types, and segments with other than two points, keep both values at 0 and
            // still return true.
            if (tipo != StructuralType.Beam)	return true;

            if (tratto.Size != 2)	return true;

            // Rigid links 0 and 1 are checked in that order; with neither present, both values
            // stay 0.
            Curve c0 = frame.get_RigidLink(0);
            Curve c1 = frame.get_RigidLink(1);

            if (c0 == null && c1 == null)	return true;

            // Buffers reused for both links and both points; each pass overwrites all three slots.
            double[] rigl = new double[3];
            double[] ptrat = new double[3];

            if (c0 != null)
            {
                XYZArray p0 = c0.Tessellate();
                if (p0.Size != 2)	return false;

                bool eguale = true;

                // Point i of the segment is compared with point i of the link after unit
                // conversion. The link matches only if GeoUtils.Distanza stays at or below 1.0 for
                // both pairs.
                for (Int32 i = 0; i < 2; i++)
                {
                    XYZ R = tratto[i];
                    ptrat[0] = RvtToDolUnit.Lenght(R.X);
                    ptrat[1] = RvtToDolUnit.Lenght(R.Y);
                    ptrat[2] = RvtToDolUnit.Lenght(R.Z);

                    XYZ LR = p0[i];
                    rigl[0] = RvtToDolUnit.Lenght(LR.X);
                    rigl[1] = RvtToDolUnit.Lenght(LR.Y);
                    rigl[2] = RvtToDolUnit.Lenght(LR.Z);

                    if (GeoUtils.Distanza(ptrat, rigl) > 1.0)
                        eguale = false;
                }

                // A match on link 0 returns at once, so link 1 is not examined.
                if (eguale)
                {
                    estre.estrini = -100;
                    return true;
                }
            }

            if (c1 != null)
            {
                XYZArray p0 = c1.Tessellate();
                if (p0.Size != 2) return false;

                bool eguale = true;

                for (Int32 i = 0; i < 2; i++)
                {
                    XYZ R = tratto[i];
                    ptrat[0] = RvtToDolUnit.Lenght(R.X);
                    ptrat[1] = RvtToDolUnit.Lenght(R.Y);
                    ptrat[2] = RvtToDolUnit.Lenght(R.Z);

                    XYZ LR = p0[i];
                    rigl[0] = RvtToDolUnit.Lenght(LR.X);
                    rigl[1] = RvtToDolUnit.Lenght(LR.Y);
                    rigl[2] = RvtToDolUnit.Lenght(LR.Z);

                    if (GeoUtils.Distanza(ptrat, rigl) > 1.0)
                        eguale = false;
                }
                // A match on link 1 writes the same -100 marker into estrini.
                if (eguale)
                {
                    estre.estrini = -100;
                }
            }

            return true;
        }


    }

    public class DolwinSpesso : DolwinSchedaProp
    {
        Int32 nome;
        Int32 punmat;
        double spemem;
        double spepia;
        double winkle;

        public DolwinSpesso(Int32 idspe)
        {
            nome = idspe;
            spemem = spepia = winkle = 0;
            punmat = 0;
        }

        public override void Copy(DolwinSchedaProp spe1)
        {
            DolwinSpesso _spe1 = spe1 as DolwinSpesso;
            punmat = _spe1.punmat;
            spemem = _spe1.spemem;
            spepia = _spe1.spepia;
            winkle = _spe1.winkle;
        }

        public override bool Equals(DolwinSchedaProp spe1)
        {
            DolwinSpesso _spe1 = spe1 as DolwinSpesso;
            if (_spe1 == null)
                return false;
            // The material index must match exactly; each of the three doubles may differ by up to
            // 0.01.
            if (_spe1.punmat != punmat) return false;
            if (Math.Abs(spemem - _spe1.spemem) > 0.01)	return false;
            if (Math.Abs(spepia - _spe1.spepia) > 0.01)	return false;
            if (Math.Abs(winkle - _spe1.winkle) > 0.01)	return false;
            return true;
        }

        /// <summary>
        /// Writes three lines: nome, punmat, then the three doubles on one line.
        /// </summary>
        public override void WriteToFile(System.IO.StreamWriter sw)
        {
            sw.WriteLine("{0:d}", nome);
            sw.WriteLine("{0:d}", punmat);
            sw.WriteLine("{0:g}     {1:g}     {2:g}    ", spemem, spepia, winkle);
        }

        public override void ReadFromFile(System.IO.StreamReader sr)
        {
            String line;

            // The first line holds nome and is discarded, so a read record keeps the nome given to
            // its constructor.
            line = sr.ReadLine();

            line = sr.ReadLine();
            punmat = Convert.ToInt32(line);

            line = sr.ReadLine();
            // The third line needs at least three tokens, read in the order spemem, spepia,
            // winkle.
            String[] numbers = line.Split(DolRead.delChars, StringSplitOptions.RemoveEmptyEntries);
            spemem = Convert.ToDouble(numbers[0]);
            spepia = Convert.ToDouble(numbers[1]);
            winkle = Convert.ToDouble(numbers[2]);
        }

        /// <summary>
        /// Stores chemat plus one as the material index (e.g. 0 becomes 1), puts the converted
        /// layer thickness in both spemem and spepia, and zeroes winkle. nome is untouched, and the
        /// method always returns true.
        /// </summary>
        public static bool FromRevit(CompoundStructureLayer slabLayer, Int32 chemat, ref DolwinSpesso spesso)
        {
            spesso.punmat = chemat + 1;
            spesso.spemem = spesso.spepia = RvtToDolUnit.Lenght(slabLayer.Thickness);
            spesso.winkle = 0;
            return true;
        }

    }

}
