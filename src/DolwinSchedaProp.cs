/*
 * Keeps a fixed-size library of property cards in a text file and fills material cards from Revit
 * material elements. DolwinPropLibrary works over a caller-supplied array of already constructed
 * cards. ReadFromFile reads a count line and then lets each card consume its own lines from the
 * shared reader. Append looks for an equal card, copies a new one into the next free slot and
 * rewrites the whole file. DolwinMaterial is the card type shown here: an id line, a line with
 * Young's, Poisson and shear values plus a comment, and a line with expansion coefficient and unit
 * weight plus a description. Its FromRevit methods scale values through RvtToDolUnit.
 */
using System;
using Autodesk.Revit.Elements;
using Autodesk.Revit.Parameters;
using System.IO;


namespace Revit.SDK.Samples.DolwinExport.CS
{
    /// <summary>
    /// Contract for one library card: each subclass reads and writes its own lines on a shared
    /// stream, and Equals and Copy take the base type so DolwinPropLibrary can handle any card
    /// kind.
    /// </summary>
    public abstract class DolwinSchedaProp
    {
        public abstract bool Equals(DolwinSchedaProp prop1);
        public abstract void Copy(DolwinSchedaProp prop1);
        public abstract void ReadFromFile(StreamReader sr);
        public abstract void WriteToFile(StreamWriter sw);
    }
    /// <summary>
    /// Holds no cards of its own; every slot of the array passed in must already hold a constructed
    /// card, because loading and appending call ReadFromFile and Copy on the existing slot objects
    /// instead of creating new ones.
    /// </summary>
    public class DolwinPropLibrary
    {
        /// <summary>
        /// Number of filled slots, packed from index 0.
        /// </summary>
        public int numsche;
        /// <summary>
        /// Capacity checked by Append; ReadFromFile does not consult it, so a file count larger
        /// than the array ends in an index exception, which its catch turns into false.
        /// </summary>
        public int maxsche;
        private string Libname;
        private DolwinSchedaProp[] Scheda;
        public DolwinPropLibrary(string nomefile, DolwinSchedaProp[] schevector, int nummax)
        {
            numsche = 0;
            maxsche = nummax;
            Libname = nomefile;
            Scheda = schevector;
        }
        /// <summary>
        /// Returns false when the file is missing or any read or parse step throws, and true
        /// otherwise. numsche is not reset first, so cards loaded here go after any already in the
        /// array.
        /// </summary>
        public bool ReadFromFile()
        {
            if (File.Exists(Libname))
            {
                try
                {
                    // Create an instance of StreamReader to read from a file.
                    // The using statement also closes the StreamReader.

                    using (StreamReader sr = new StreamReader(Libname))
                    {
                        int nummatlib;
                        string appost;
                        // The first line holds the card count; an empty file adds nothing and
                        // still returns true.
                        if ((appost = sr.ReadLine()) != null)
                        {
                            nummatlib = Convert.ToInt32(appost);
                            for (int i = 0; i < nummatlib; i++)
                            {
                                // Each card advances the shared reader past its own lines, so
                                // cards must be read in file order.
                                Scheda[numsche].ReadFromFile(sr);
                                numsche++;
                            }
                        }
                        sr.Close();
                    }
                }

                catch (Exception)
                {
                    // Cards read before the failure stay counted in numsche.
                    return false;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Rewrites the whole file: the count line, then every filled card in slot order. It
        /// returns false in every case and does not catch write errors.
        /// </summary>
        public bool SaveToFile()
        {
            using (StreamWriter file = new StreamWriter(Libname))
            {
                file.WriteLine(numsche);
                for (int i = 0; i < numsche; i++)
                    Scheda[i].WriteToFile(file);
                file.Close();
            }
            return false;
        }

        /// <summary>
        /// Linear search over the filled slots using each card's own tolerant Equals; returns the
        /// first matching index, or -1.
        /// </summary>
        public int Exists(DolwinSchedaProp sche1)
        {
            for (int i = 0; i < numsche; i++)
                if(Scheda[i].Equals(sche1))
                    return i;
            return -1;
        }

        /// <summary>
        /// Returns the index of an equal card if there is one; otherwise stores a copy in the next
        /// slot, saves the file and returns that slot. With numsche 3 and maxsche 3, a new card
        /// gives -1 and nothing is written.
        /// </summary>
        public int Append(DolwinSchedaProp sche1)
        {
            int posizi = Exists(sche1);
            if (posizi < 0)
            {
                if (numsche < maxsche)
                {
                    posizi = numsche;
                    // The data is copied into the pre-built slot rather than the reference stored,
                    // so the caller may reuse sche1 afterwards.
                    Scheda[numsche].Copy(sche1);
                    numsche++;
                    SaveToFile();
                    return posizi;
                }
                else
                    return -1;
            }
            else
                return posizi;
        }
    }

    /// <summary>
    /// scheda proprieta' di un materiale
    /// </summary>

    public class DolwinMaterial : DolwinSchedaProp
    {
        /// <summary>
        /// Description written on the card's third line; FromRevit keeps at most 20 characters and
        /// ReadFromFile turns its spaces into underscores.
        /// </summary>
        public string descri;
        /// <summary>
        /// Free text after the three numbers on the second line; FromRevit keeps at most 79
        /// characters.
        /// </summary>
        public string commento;
        /// <summary>
        /// Card id written on the first line; ReadFromFile skips that line, so a loaded card keeps
        /// the id it was constructed with.
        /// </summary>
        private int nome;
        private double modela;
        private double nu;
        private double g;
        private double alfa;
        private double gamma;

        /// <summary>
        /// Sets the id and zeroes the numeric properties; the two text fields stay null until Copy,
        /// ReadFromFile or FromRevit sets them.
        /// </summary>
        public DolwinMaterial(int idmat)
        {
            nome = idmat;
            modela = 0.0;
            nu = 0.0;
            g = 0.0;
            alfa = 0.0;
            gamma = 0.0;
        }

        /// <summary>
        /// Copies every property except the id, so a library slot keeps its own number. The
        /// argument must be a DolwinMaterial.
        /// </summary>
        public override void Copy(DolwinSchedaProp mat1)
        {
            DolwinMaterial sch1 = mat1 as DolwinMaterial;
            modela = sch1.modela;
            nu = sch1.nu;
            g = sch1.g;
            alfa = sch1.alfa;
            gamma = sch1.gamma;
            descri = sch1.descri;
            commento = sch1.commento;
        }


        /// <summary>
        /// Numbers are compared with fixed absolute tolerances and text case-insensitively after
        /// trimming; the id is ignored. For example, moduli 30000 and 30000.05 match, while Poisson
        /// ratios 0.2 and 0.202 do not.
        /// </summary>
        public override bool Equals(DolwinSchedaProp mat1)
        {
            DolwinMaterial sch1 = mat1 as DolwinMaterial;
            if (sch1 == null)
                return false;
            if (Math.Abs(modela - sch1.modela) > 0.1)
                return false;
            if (Math.Abs(nu - sch1.nu) > 0.001)
                return false;
            if (Math.Abs(g - sch1.g) > 0.1)
                return false;
            if (Math.Abs(alfa - sch1.alfa) > 0.00001)
                return false;
            if (Math.Abs(gamma - sch1.gamma) > 0.001)
                return false;
            if (descri.ToLower().Trim() != sch1.descri.ToLower().Trim())
                return false;
            if (commento.ToLower().Trim() != sch1.commento.ToLower().Trim())
                return false;
            return true;
        }

        /// <summary>
        /// Reads one card as three lines. The id line is skipped, the second line gives three
        /// numbers and an optional comment, and the third gives two numbers and an optional
        /// description. A line with fewer numbers than expected throws on the array index, which
        /// DolwinPropLibrary.ReadFromFile catches.
        /// </summary>
        public override void ReadFromFile(StreamReader sr)
        {
            String linea = sr.ReadLine();
            linea = sr.ReadLine();
            string[] appost = linea.Split(DolRead.delChars, StringSplitOptions.RemoveEmptyEntries);
            modela = Convert.ToDouble(appost[0]);
            nu = Convert.ToDouble(appost[1]);
            g = Convert.ToDouble(appost[2]);
            if (appost.Length > 3)
            {
                // The comment is taken from the raw line starting at its first word, so inner
                // spacing is kept. The word is looked for after the three numbers.
                int idx4 = 0;
                // Steps past each number token in turn so the comment search starts after them.
                // For "30000  0.2  12500  C25 30 gen" the index stops after 12500 and the comment
                // becomes "C25 30 gen".
                for (int k = 0; k < 3; k++) idx4 = linea.IndexOf(appost[k], idx4) + appost[k].Length;
                idx4 = linea.IndexOf(appost[3], idx4);
                commento = linea.Substring(idx4).Trim();
            }
            else
                commento = "";
            linea = sr.ReadLine();
            appost = linea.Split(DolRead.delChars, StringSplitOptions.RemoveEmptyEntries);
            alfa = Convert.ToDouble(appost[0]);
            gamma = Convert.ToDouble(appost[1]);
            if (appost.Length > 2)
            {
                // The description is looked for after the two numbers.
                int idx3 = 0;
                for (int k = 0; k < 2; k++) idx3 = linea.IndexOf(appost[k], idx3) + appost[k].Length;
                idx3 = linea.IndexOf(appost[2], idx3);
                // Inner spaces become underscores, so "Steel S275 beam" is stored as
                // "Steel_S275_beam".
                descri = linea.Substring(idx3).Trim().Replace(' ', '_');
            }
            else
                descri = "Nome non definito";
        }

        public override void WriteToFile(StreamWriter sw)
        {
            // Numbers use the g format with fixed spacing. ReadFromFile splits on any run of
            // spaces, commas or tabs, so the exact spacing does not matter when reading back.
            sw.WriteLine("{0:d}", nome);
            sw.Write("{0:g}      {1:g}     {2:g}    ", modela, nu, g);
            sw.WriteLine(commento);
            sw.Write("{0:g}      {1:g}      ", alfa, gamma);
            sw.WriteLine(descri);
        }

        /// <summary>
        /// Looks for the first instance parameter whose name contains "mater" in any case, resolves
        /// its element id to a Material and fills the card from it. Only that first match is tried
        /// and its result returned; false comes back when no parameter matches.
        /// </summary>
        public static bool FromRevit(Autodesk.Revit.Application revapp,
                              Autodesk.Revit.Elements.FamilyInstance famIns,
                              ref DolwinMaterial scheda)
        {
            //Get material type and then try to cast the material element into it
            Autodesk.Revit.Elements.Material materialType = null;
            //Retrieve material type from family instance
            foreach (Autodesk.Revit.Parameter param in famIns.Parameters)
            {
                string paramName = param.Definition.Name;
                if (paramName.ToLower().Contains("mater"))
                {
                    Autodesk.Revit.ElementId materialId = param.AsElementId();
                    materialType = revapp.ActiveDocument.get_Element(ref materialId) as Autodesk.Revit.Elements.Material;
                    return DolwinMaterial.FromRevit(materialType, ref scheda);
                }
            }
            return false;
        }

        // Attenzione: l'assegnazione dei parametri dei materiali e' legata alla versione dell'applicativo

        public static bool FromRevit(Autodesk.Revit.Elements.Material materialElement,
                              ref DolwinMaterial schedamat)
        {
            // Every false return in this method comes before any assignment, so the card is left
            // unchanged.
            if (materialElement == null)
                return false;   // non ci sono elementi selezionati

            // Only behavior value 0 goes on.
            int comportamento = materialElement.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_BEHAVIOR).AsInteger();

            if(comportamento != 0)
                return false;   //lavoro solo su assetclass tipo generico 

            Autodesk.Revit.Parameter classp = materialElement.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_TYPE);

            string intestazi = "Material type: " + (classp.AsInteger() == 0 ? "Generic" :
                                      classp.AsInteger() == 1 ? "Concrete" : "Steel") + "\n";
            // Type 0 is rejected; any other type value goes on to fill the card.
            if (classp.AsInteger() == 0)
                return false;

            // The trimmed name is split at its first space. "C25/30 concrete slab" gives descri
            // "C25/30" and commento " concrete slab", with the leading space kept. A name without
            // spaces gives an empty comment.
            schedamat.descri = materialElement.Name.Trim(' ');
            int idx = schedamat.descri.IndexOf(' ');
            if (idx >= 0)
                schedamat.commento = schedamat.descri.Substring(idx);
            else
                schedamat.commento = "";
            if (schedamat.commento.Length > 79)
                schedamat.commento = schedamat.commento.Remove(79);
            if (idx >= 0)
                schedamat.descri = schedamat.descri.Remove(idx);
            if (schedamat.descri.Length > 20)
                schedamat.descri = schedamat.descri.Remove(20);

            // Moduli and unit weight are scaled by RvtToDolUnit; the Poisson ratio and expansion
            // coefficient are copied as Revit gives them.
            schedamat.modela = RvtToDolUnit.Stress(materialElement.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_YOUNG_MOD1).AsDouble());

            schedamat.nu = materialElement.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_POISSON_MOD1).AsDouble();

            schedamat.g = RvtToDolUnit.Stress(materialElement.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_SHEAR_MOD1).AsDouble());

            schedamat.alfa = materialElement.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_EXP_COEFF1).AsDouble();

            schedamat.gamma = RvtToDolUnit.UnitWeight(materialElement.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_UNIT_WEIGHT).AsDouble());
            return (true);
        }

    }
}
