/*
 * Derives a member's cross-section record from geometry, and reads and writes that record as seven
 * text lines. FromRevit decodes a closed outline into static buffers, taken from the first planar
 * face of the member's solids or else from the analytical swept profile. It then orients filled
 * and void contours, integrates area and centroidal moments, and tries, for steel, a profile
 * archive, then a tube, circle, rectangle, T and L, ending with a generic user section. Each shape
 * test compares Calgeo's values for the guessed dimensions with the integrated ones. The static
 * outline is shared by all instances, so InLocalArchive and SaveLocal see only the section decoded
 * last.
 */
using System;
using System.IO;

namespace Revit.SDK.Samples.DolwinExport.CS
{
    /// <summary>
    /// Sezione di un'asta (pilastro o trave)
    /// </summary>
    public class DolwinSezio : DolwinSchedaProp
    {
        /// <summary>
        /// MAXPNTCO caps the rows of the shared point buffer and MAXCONT the number of contours.
        /// AddFirstFace stops one short of either limit, and FromRevit also reuses MAXCONT as the
        /// maximum length of a generic type name.
        /// </summary>
        private const int MAXPNTCO = 400;
        private const int MAXCONT = 20;
        // gruppo dei parametri che contiene la rotazione della sezione
        private const int GRUPPOROTAZIONE = -5000112;

        /// <summary>
        /// Number of contours held in contot. Each decoder resets it to zero before it starts, so
        /// it counts only the contours accepted by the most recent decode.
        /// </summary>
        private static int numcont;
        /// <summary>
        /// Product of inertia of the last section handled by FromRevit, summed by Calc_JxJyJxy
        /// about the centroid. It is zeroed when the outline is turned onto its principal axes, and
        /// SaveLocal writes it after the three moments.
        /// </summary>
        private static double Jxy;
        /// <summary>
        /// theta, Jp1 and Jp2 receive from Calc_phi the principal-axis angle in radians and the
        /// larger and smaller principal moments.
        /// </summary>
        private static double theta;
        private static double Jp1;
        private static double Jp2;
        /// <summary>
        /// All contour points, one contour after another: contour i occupies npuntiin[i]
        /// consecutive rows following the rows of contours 0..i-1. Column 0 is the horizontal
        /// coordinate and column 1 the vertical one. For this reason every loop over contours walks
        /// the buffer with a running start index.
        /// </summary>
        private static double[,] contot = new double[MAXPNTCO, 2];
        /// <summary>
        /// Point count of each contour in contot; only the first numcont entries belong to the
        /// current outline.
        /// </summary>
        private static int[] npuntiin = new int[MAXCONT];

        /// <summary>
        /// Section number. WriteToFile writes it as the first record line, but ReadFromFile skips
        /// that line, and Copy and Equals ignore the field, so it keeps the value given to the
        /// constructor.
        /// </summary>
        private int nome;
        /// <summary>
        /// Type code set by FromRevit or TrovaProfilo. It is R, O, H, T or L for recognised shapes,
        /// P_ plus two archive columns for steel profiles, and U_ plus the instance name for
        /// generic outlines. Calgeo also handles I, C and B and leaves other codes untouched.
        /// </summary>
        public string tipo;
        /// <summary>
        /// Material index, zero-based in memory and one-based in the written record.
        /// </summary>
        public int punmat;
        /// <summary>
        /// Overall width and height of the section. For O and H, larg is the outer diameter and
        /// alte is 0 or the inner diameter.
        /// </summary>
        public double larg;
        public double alte;
        /// <summary>
        /// Thicknesses whose meaning depends on tipo, as laid out in Calgeo. For T, s1 is the
        /// flange and s2 the web. For L, s1 is the bottom leg and s2 the left leg. For B and C,
        /// s1..s4 are the top, right, bottom and left walls.
        /// </summary>
        public double s1;
        public double s2;
        public double s3;
        public double s4;
        /// <summary>
        /// ar1 is the gross area; ar2 and ar3 are partial areas set per type. For a T they are the
        /// web area alte·s2 and the flange area larg·s1; for a rectangle both are ar1/1.2.
        /// </summary>
        public double ar1;
        public double ar2;
        public double ar3;
        /// <summary>
        /// iner1 is the torsional term built with Fjtors (the polar moment for circles, 1.0 for
        /// generic sections). iner3 is the moment about the horizontal centroidal axis and iner2
        /// the moment about the vertical one, matching jx and jy in FromRevit.
        /// </summary>
        public double iner1;
        public double iner2;
        public double iner3;

        /// <summary>
        /// Starts an empty section with the given number. tipo is a single space rather than an
        /// empty string, and Equals compares it literally.
        /// </summary>
        public DolwinSezio(int idsez)
        {
            nome = idsez;
            tipo = " ";
            punmat = 0;
            larg = 0.0;
            alte = 0.0;
            s1 = s2 = s3 = s4 = 0.0;
            ar1 = ar2 = ar3 = 0.0;
            iner1 = iner2 = iner3 = 0.0;
        }

        public override void Copy(DolwinSchedaProp sez1)
        {
            // The argument must be a DolwinSezio. With any other type, or null, the cast yields
            // null and the first field access throws. Every field except nome is copied.
            DolwinSezio sezio = sez1 as DolwinSezio;
            tipo = sezio.tipo;
            punmat = sezio.punmat;
            larg = sezio.larg;
            alte = sezio.alte;
            s1 = sezio.s1;
            s2 = sezio.s2;
            s3 = sezio.s3;
            s4 = sezio.s4;
            ar1 = sezio.ar1;
            ar2 = sezio.ar2;
            ar3 = sezio.ar3;
            iner1 = sezio.iner1;
            iner2 = sezio.iner2;
            iner3 = sezio.iner3;
        }

        public override bool Equals(DolwinSchedaProp sez1)
        {
            // Two sections match when their material and type code are identical and every number
            // lies within an absolute tolerance: 0.01 for sizes and thicknesses, 0.04 for areas
            // and moments. nome is not compared, so sections with different numbers can be equal.
            // An argument that is not a DolwinSezio gives false.
            DolwinSezio sezio = sez1 as DolwinSezio;
            if (sezio == null) return false;
            if (punmat != sezio.punmat) return false;
            if (Math.Abs(larg - sezio.larg) > 0.01) return false;
            if (Math.Abs(alte - sezio.alte) > 0.01) return false;
            if (Math.Abs(s1 - sezio.s1) > 0.01) return false;
            if (Math.Abs(s2 - sezio.s2) > 0.01) return false;
            if (Math.Abs(s3 - sezio.s3) > 0.01) return false;
            if (Math.Abs(s4 - sezio.s4) > 0.01) return false;
            if (Math.Abs(ar1 - sezio.ar1) > 0.04) return false;
            if (Math.Abs(ar2 - sezio.ar2) > 0.04) return false;
            if (Math.Abs(ar3 - sezio.ar3) > 0.04) return false;
            if (Math.Abs(iner1 - sezio.iner1) > 0.04) return false;
            if (Math.Abs(iner2 - sezio.iner2) > 0.04) return false;
            if (Math.Abs(iner3 - sezio.iner3) > 0.04) return false;
            if (tipo != sezio.tipo) return false;
            return true;
        }

        public override void ReadFromFile(StreamReader sr)
        {
            // Reads the record written by WriteToFile. The first line (the section number) is
            // discarded; then come the type code, the one-based material index and four lines of
            // three numbers each. Nothing is caught here, so a missing token or an unparsable
            // number throws to the caller.
            string riga = sr.ReadLine();
            riga = sr.ReadLine();
            string[] campi = riga.Split(DolRead.delChars, StringSplitOptions.RemoveEmptyEntries);
            tipo = campi[0];
            riga = sr.ReadLine();
            campi = riga.Split(DolRead.delChars, StringSplitOptions.RemoveEmptyEntries);
            // Stored zero-based: a file value of 1 becomes 0, mirroring the +1 in WriteToFile.
            punmat = Convert.ToInt32(campi[0]) - 1;
            riga = sr.ReadLine();
            campi = riga.Split(DolRead.delChars, StringSplitOptions.RemoveEmptyEntries);
            // Height comes before width on this line, the same order WriteToFile uses.
            alte = Convert.ToDouble(campi[0]);
            larg = Convert.ToDouble(campi[1]);
            s1 = Convert.ToDouble(campi[2]);
            riga = sr.ReadLine();
            campi = riga.Split(DolRead.delChars, StringSplitOptions.RemoveEmptyEntries);
            s2 = Convert.ToDouble(campi[0]);
            s3 = Convert.ToDouble(campi[1]);
            s4 = Convert.ToDouble(campi[2]);
            riga = sr.ReadLine();
            campi = riga.Split(DolRead.delChars, StringSplitOptions.RemoveEmptyEntries);
            ar1 = Convert.ToDouble(campi[0]);
            ar2 = Convert.ToDouble(campi[1]);
            ar3 = Convert.ToDouble(campi[2]);
            riga = sr.ReadLine();
            campi = riga.Split(DolRead.delChars, StringSplitOptions.RemoveEmptyEntries);
            iner1 = Convert.ToDouble(campi[0]);
            iner2 = Convert.ToDouble(campi[1]);
            iner3 = Convert.ToDouble(campi[2]);
        }

        public override void WriteToFile(StreamWriter sw)
        {
            sw.WriteLine("{0:d}", nome);
            // A string ignores the format specifier, so the type code is written exactly as held.
            sw.WriteLine("{0:c}", tipo);
            sw.WriteLine("{0:d}", punmat + 1);
            sw.WriteLine("{0:g}      {1:g}     {2:g}", alte, larg, s1);
            sw.WriteLine("{0:g}      {1:g}     {2:g}", s2, s3, s4);
            sw.WriteLine("{0:g}      {1:g}     {2:g}", ar1, ar2, ar3);
            sw.WriteLine("{0:g}      {1:g}     {2:g}", iner1, iner2, iner3);
        }

        /// <summary>
        /// Cerca la sezione nell'archivio delle sezioni utente del lavoro
        /// </summary>
        public bool InLocalArchive(string lavoro)
        {
            // Looks up the current section in the sezio_ut file inside the folder lavoro. Each
            // record holds a name, a width/height line, a contour count with point lists, an area
            // line, an inertia line, a count of four-line blocks and two closing lines. A match
            // needs the same name (ignoring case and surrounding spaces), width, height and gross
            // area within 2%, and the same contour count as the shared numcont. Any read or parse
            // error shows a message and returns false.
            string filesez = lavoro + "\\sezio_ut";
            if (File.Exists(filesez))
            {
                string nomeSez = tipo.ToLower();
                nomeSez = nomeSez.Trim();
                try
                {
                    string nomeLetto;
                    int isez, icont, ipunto, nsez, ncont, npunti;
                    double largLetta, alteLetta, areaLetta;
                    string[] campi;
                    using (StreamReader sr = new StreamReader(filesez))
                    {
                        string riga;
                        if ((riga = sr.ReadLine()) != null)
                        {
                            // The first line is the record count; an empty file returns false
                            // without reading further.
                            nsez = Convert.ToInt32(riga);
                            for (isez = 0; isez < nsez; isez++)
                            {
                                nomeLetto = sr.ReadLine();
                                nomeLetto = nomeLetto.ToLower();
                                nomeLetto = nomeLetto.Trim();
                                riga = sr.ReadLine();
                                campi = riga.Split(DolRead.delChars, StringSplitOptions.RemoveEmptyEntries);
                                // Only the first two tokens are used, width then height, which is
                                // the reverse of the order in the seven-line record.
                                largLetta = Convert.ToDouble(campi[0]);
                                alteLetta = Convert.ToDouble(campi[1]);
                                riga = sr.ReadLine();
                                ncont = Convert.ToInt32(riga);
                                // Contour point lines are only skipped. The match is decided on
                                // name, size, area and contour count, not on the outline itself.
                                for (icont = 0; icont < ncont; icont++)
                                {
                                    riga = sr.ReadLine();
                                    npunti = Convert.ToInt32(riga);
                                    for (ipunto = 0; ipunto < npunti; ipunto++) riga = sr.ReadLine();
                                }
                                riga = sr.ReadLine();
                                campi = riga.Split(DolRead.delChars, StringSplitOptions.RemoveEmptyEntries);
                                areaLetta = Convert.ToDouble(campi[0]);
                                // Each relative check divides by this section's own value. With
                                // larg 20 and a stored width of 20.3 the difference is 1.5%, so
                                // the record is accepted. A zero larg, alte or ar1 makes the ratio
                                // infinite or NaN, and no record can then match.
                                if (nomeSez == nomeLetto &&
                                    Math.Abs(largLetta - larg) / larg < 0.02 &&
                                    Math.Abs(alteLetta - alte) / alte < 0.02 &&
                                    Math.Abs(areaLetta - ar1) / ar1 < 0.02 &&
                                    ncont == numcont)
                                {
                                    sr.Close();
                                    return true;
                                }
                                // Skips the inertia line and reads the count of four-line blocks
                                // that follows it (SaveLocal writes 0 there). It then skips those
                                // blocks and the two closing lines, which leaves the reader on the
                                // next record's name.
                                riga = sr.ReadLine();
                                riga = sr.ReadLine();
                                ncont = Convert.ToInt32(riga);
                                for (icont = 0; icont < ncont; icont++)
                                {
                                    for (ipunto = 0; ipunto < 4; ipunto++) riga = sr.ReadLine();
                                }
                                riga = sr.ReadLine();
                                riga = sr.ReadLine();
                            }
                        }
                        sr.Close();
                    }
                }
                catch
                {
                    // Any exception ends the search with a message instead of reaching the caller.
                    // This includes a truncated record, where ReadLine returns null and the next
                    // string call throws.
                    System.Windows.Forms.MessageBox.Show("Sezioni utente non leggibili");
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Aggiunge la sezione all'archivio delle sezioni utente del lavoro
        /// </summary>
        public void SaveLocal(string lavoro)
        {
            // Appends the current section to sezio_ut. The existing file is first copied to
            // sezio_tmp, then sezio_ut is recreated and the copy is streamed back record by
            // record, because the count on the first line must grow by one before any record is
            // written. The new record takes its outline from the shared contot, npuntiin and
            // numcont, so it reflects the section most recently decoded by FromRevit.
            string filesez = lavoro + "\\sezio_ut";
            string filetmp = lavoro + "\\sezio_tmp";
            // File.Delete does not fail on a missing file, so this clears a leftover temporary
            // copy and also works on the first run.
            File.Delete(filetmp);
            if (File.Exists(filesez)) File.Copy(filesez, filetmp);
            int isez, ir, ip, nsez, nrighe, npunti;
            using (StreamWriter sw = new StreamWriter(filesez))
            {
                string riga;
                // With no existing archive there is no temporary copy, and the new file starts
                // with a count of 1 instead.
                if (File.Exists(filetmp))
                {
                    using (StreamReader sr = new StreamReader(filetmp))
                    {
                        riga = sr.ReadLine();
                        nsez = Convert.ToInt32(riga);
                        // The increased count goes first: with 3 stored sections the rewritten
                        // file starts with 4.
                        sw.WriteLine("{0:d}", nsez + 1);
                        for (isez = 0; isez < nsez; isez++)
                        {
                            // nome, dimensioni e numero dei contorni
                            for (ir = 0; ir < 3; ir++)
                            {
                                riga = sr.ReadLine();
                                sw.WriteLine(riga);
                            }
                            // riga is now the third copied line, the contour count. It drives how
                            // many point lists follow, and each list starts with its own point
                            // count.
                            nrighe = Convert.ToInt32(riga);
                            for (ir = 0; ir < nrighe; ir++)
                            {
                                riga = sr.ReadLine();
                                sw.WriteLine(riga);
                                npunti = Convert.ToInt32(riga);
                                for (ip = 0; ip < npunti; ip++)
                                {
                                    riga = sr.ReadLine();
                                    sw.WriteLine(riga);
                                }
                            }
                            for (ir = 0; ir < 3; ir++)
                            {
                                riga = sr.ReadLine();
                                sw.WriteLine(riga);
                            }
                            // The three lines just copied are the area line, the inertia line and
                            // the count of four-line blocks. That last count sets how many blocks
                            // are copied before the two closing lines.
                            nrighe = Convert.ToInt32(riga);
                            for (ir = 0; ir < nrighe; ir++)
                            {
                                for (ip = 0; ip < 4; ip++)
                                {
                                    riga = sr.ReadLine();
                                    sw.WriteLine(riga);
                                }
                            }
                            for (ir = 0; ir < 2; ir++)
                            {
                                riga = sr.ReadLine();
                                sw.WriteLine(riga);
                            }
                        }
                        sr.Close();
                    }
                }
                else sw.WriteLine("{0:d}", 1);

                // The new record holds the name, then width and height padded with two zeros, then
                // the shared contours point by point with a third coordinate of 0. It ends with
                // the area line, the inertia line with the static Jxy appended, a block count of
                // 0, and the two closing lines 'a' and '1' that InLocalArchive skips.
                sw.WriteLine(tipo);
                sw.WriteLine("{0:g}      {1:g}     0.    0. ", larg, alte);
                sw.WriteLine("{0:d}", numcont);
                // ipunto runs through contot across all contours, while ir picks the contour and
                // isez, reused here, counts that contour's points.
                int ipunto = 0;
                for (ir = 0; ir < numcont; ir++)
                {
                    sw.WriteLine("{0:d}", npuntiin[ir]);
                    for (isez = 0; isez < npuntiin[ir]; isez++)
                    {
                        sw.WriteLine("{0:g}  {1:g}     0.", contot[ipunto, 0], contot[ipunto, 1]);
                        ipunto++;
                    }
                }
                sw.WriteLine("{0:g}  {1:g}   {2:g}  ", ar1, ar2, ar3);
                sw.WriteLine("{0:g}  {1:g}   {2:g}       {3:g} ", iner1, iner2, iner3, Jxy);
                sw.WriteLine("0");
                sw.WriteLine("a");
                sw.WriteLine("1");
                sw.Close();
            }
        }

        /// <summary>
        /// Ricava il contorno della sezione dal profilo del modello analitico
        /// </summary>
        public bool DecodeSweptProfile(Autodesk.Revit.Structural.AnalyticalModelFrame frame)
        {
            // Fallback outline built from the analytical model's swept profile. Every curve is
            // tessellated, its points are converted with RvtToDolUnit.Lenght, and a point is kept
            // only when it lies more than 0.01 from the last kept point. The result is a single
            // contour, and a missing profile returns false with numcont left at 0.
            int npunti = 0;
            numcont = 0;
            double dx, dy;
            Autodesk.Revit.Structural.AnalyticalModelProfile profiloSf = frame.Profile;
            if (profiloSf == null) return false;

            Autodesk.Revit.Geometry.Profile profilo = profiloSf.SweptProfile;
            foreach (Autodesk.Revit.Geometry.Curve curva in profilo.Curves)
            {
                Autodesk.Revit.Geometry.XYZArray punti = curva.Tessellate();
                foreach (Autodesk.Revit.Geometry.XYZ punto in punti)
                {
                    // Each candidate is written into the next free row and committed only when
                    // npunti is incremented, so a rejected point is overwritten by the next one.
                    contot[npunti, 0] = RvtToDolUnit.Lenght(punto.X);
                    contot[npunti, 1] = RvtToDolUnit.Lenght(punto.Y);
                    if (npunti > 0)
                    {
                        dx = contot[npunti, 0] - contot[npunti - 1, 0];
                        dy = contot[npunti, 1] - contot[npunti - 1, 1];
                        if (Math.Sqrt(dx * dx + dy * dy) > 0.01) npunti++;
                    }
                    else npunti++;
                }
            }
            // l'ultimo punto coincide con il primo
            dx = contot[npunti - 1, 0] - contot[0, 0];
            dy = contot[npunti - 1, 1] - contot[0, 1];
            // If the tessellation returns to its start point, the duplicate is dropped: a square
            // traced A,B,C,D,A keeps four points. Fewer than three distinct points cannot bound an
            // area.
            if (Math.Sqrt(dx * dx + dy * dy) < 0.01) npunti--;
            if (npunti < 3) return false;

            numcont = 1;
            npuntiin[0] = npunti;
            return true;
        }

        /// <summary>
        /// Ricava la sezione di un'asta dal modello
        /// </summary>
        public static bool FromRevit(Autodesk.Revit.Elements.FamilyInstance FamInst, Autodesk.Revit.Geometry.Element elasta_geom, Autodesk.Revit.Structural.AnalyticalModelFrame frame, int ilmat, ref DolwinSezio sezio, ref double angle, string fileprof)
        {
            // Fills sezio from a member instance: first the outline, then area, centroid and
            // moments, then the first shape whose recomputed properties agree with them. angle
            // receives the rotation, in degrees, that takes the stored shape onto the outline (0,
            // 90, -90 or 180). Returns false when elasta_geom is null or no outline can be
            // decoded; otherwise some type is set, the generic one at worst, and the result is
            // true.
            if (elasta_geom == null) return false;

            // Solid geometry is tried first. The analytical swept profile is used only when that
            // fails and a frame is given.
            if (!sezio.DecodeFrameGeometry(elasta_geom, FamInst.StructuralType))
            {
                if (frame == null) return false;
                if (!sezio.DecodeSweptProfile(frame)) return false;
            }

            // Type, material and thicknesses are reset here, so nothing from an earlier use of the
            // same object reaches the shape tests.
            sezio.tipo = "";
            sezio.punmat = ilmat;
            angle = 0.0;
            sezio.s1 = sezio.s2 = sezio.s3 = sezio.s4 = 0.0;

            // rotazione della sezione per travi e controventi
            double rotazione = 0.0;
            // Only beams and braces carry a section rotation. The first double-valued angle
            // parameter in the GRUPPOROTAZIONE group supplies it, with its sign inverted. Later
            // code multiplies it by π/180, so it is handled as degrees.
            if (FamInst.StructuralType == Autodesk.Revit.Structural.Enums.StructuralType.Beam ||
                FamInst.StructuralType == Autodesk.Revit.Structural.Enums.StructuralType.Brace)
            {
                foreach (Autodesk.Revit.Parameter parametro in FamInst.Parameters)
                {
                    if (parametro.StorageType == Autodesk.Revit.Parameters.StorageType.Double &&
                        parametro.Definition.ParameterType == Autodesk.Revit.Parameters.ParameterType.Angle)
                    {
                        if ((int)parametro.Definition.ParameterGroup == GRUPPOROTAZIONE)
                        {
                            rotazione = -RvtToDolUnit.Angle(parametro.AsDouble());
                            break;
                        }
                    }
                }
            }

            // CalcolaDim fills bs, bi, hs and hd with the extents of the top, bottom, left and
            // right sides of the bounding box that the first contour actually touches.
            double bs = 0.0;
            double bi = 0.0;
            double hs = 0.0;
            double hd = 0.0;
            double[,] ingombro = new double[2, 2];
            // The bounding box is taken before any move: ingombro[0,*] is the minimum corner and
            // ingombro[1,*] the maximum, so width runs along x and height along y.
            CalcolaIngombro(numcont, npuntiin, ingombro, contot);
            sezio.larg = ingombro[1, 0] - ingombro[0, 0];
            sezio.alte = ingombro[1, 1] - ingombro[0, 1];
            // Pievuo must run before the integrals. It orders filled contours to give a positive
            // ∮y dx and holes a negative one, so summing over all contours subtracts the holes.
            sezio.Pievuo();

            // area e momenti statici
            int inizio = 0;
            // The sums start at zero here because Calc_ASxSy and Calc_JxJyJxy add to their ref
            // arguments instead of resetting them.
            double area = 0.0;
            double sx = 0.0;
            double sy = 0.0;
            double jx = 0.0;
            double jy = 0.0;
            Jxy = 0.0;
            int icont;
            for (icont = 0; icont < numcont; icont++)
            {
                Calc_ASxSy(contot, inizio, npuntiin[icont], ref area, ref sx, ref sy);
                inizio += npuntiin[icont];
            }
            // Centroid: x comes from the moment about the y axis and y from the moment about the x
            // axis. For a 20 by 30 rectangle with its corner at the origin, area 600, Sy 6000 and
            // Sx 9000 give xg 10 and yg 15.
            double xg = sy / area;
            double yg = sx / area;

            // porto il contorno nel baricentro
            trasla(ref contot, npuntiin, numcont, xg, yg);
            // The bounding box is shifted by the same offset so that CalcolaDim, which compares
            // contour points with the box edges, still works in centroid coordinates. inizio is
            // reused here as the row index.
            for (inizio = 0; inizio < 2; inizio++)
            {
                ingombro[inizio, 0] = ingombro[inizio, 0] - xg;
                ingombro[inizio, 1] = ingombro[inizio, 1] - yg;
            }

            // momenti d'inerzia baricentrici
            inizio = 0;
            // With the outline centred on the centroid, these sums give centroidal moments
            // directly, with no parallel-axis correction.
            for (icont = 0; icont < numcont; icont++)
            {
                Calc_JxJyJxy(contot, inizio, npuntiin[icont], ref jx, ref jy, ref Jxy);
                inizio += npuntiin[icont];
            }
            // Principal angle and moments go into the static theta, Jp1 and Jp2 for the rotation
            // test that follows.
            Calc_phi(jx, Jxy, jy, ref theta, ref Jp1, ref Jp2);

            // A rotation above half a degree is applied only if it agrees with the geometry.
            // Either theta equals it within 0.01 rad, or theta is near zero and the rotation is a
            // multiple of 90 by the % test (180 gives 0, 90.01 gives 0.01). The outline is then
            // turned onto its principal axes and the box is recomputed. The principal moments
            // replace jx and jy, with zero product.
            if (Math.Abs(rotazione) > 0.5)
            {
                if (Math.Abs(theta - rotazione * Math.PI / 180.0) < 0.01 ||
                    Math.Abs(theta) < 0.02 && Math.Abs(rotazione % 90.0) < 0.02)
                {
                    ruota(ref contot, npuntiin, numcont, rotazione * Math.PI / 180.0);
                    CalcolaIngombro(numcont, npuntiin, ingombro, contot);
                    sezio.larg = ingombro[1, 0] - ingombro[0, 0];
                    sezio.alte = ingombro[1, 1] - ingombro[0, 1];
                    jx = Jp1;
                    jy = Jp2;
                    Jxy = 0.0;
                }
            }

            // profili di acciaio da archivio
            if (FamInst.Material == Autodesk.Revit.Structural.Enums.Material.Steel)
            {
                // Steel members are first matched against the profile archive using box size, area
                // and moments. A hit takes type, size, areas and moments from the archive and ends
                // the search.
                if (sezio.TrovaProfilo(fileprof, sezio.larg, sezio.alte, area, jx, jy, Jxy))
                {
                    // For archive angles, the orientation is read from which box sides the outline
                    // touches. With a narrow top (bs ≤ bi), only a taller right side gives 90.
                    // With a wide top, a taller left side gives 90 and anything else 180.
                    if (sezio.tipo.StartsWith("P_L"))
                    {
                        CalcolaDim(npuntiin[0], contot, ingombro, ref bs, ref bi, ref hs, ref hd);
                        if (bs <= bi)
                        {
                            if (hd > hs) angle = 90.0;
                        }
                        else
                        {
                            if (hd < hs) angle = 90.0;
                            else angle = 180.0;
                        }
                    }
                    return true;
                }
            }

            double altezza, larghezza;
            // Two contours are tested only as a circular tube, and one contour as circle,
            // rectangle, T and L in that order. Any other count goes straight to the generic
            // section.
            if (numcont == 2)
            {
                altezza = sezio.alte;
                larghezza = sezio.larg;
                // tubo circolare
                if (Math.Abs(sezio.larg - sezio.alte) / sezio.larg < 0.02 && Math.Abs(jx - jy) / jy < 0.04)
                {
                    sezio.tipo = "O";
                    sezio.alte = 0.0;
                    sezio.Calgeo();
                    if (area < sezio.ar1)
                    {
                        double areaVuoto = sezio.ar1 - area;
                        double diamInterno = Math.Sqrt(4.0 * areaVuoto / Math.PI);
                        sezio.tipo = "H";
                        sezio.alte = Math.Round(diamInterno, 2);
                        sezio.Calgeo();
                        if (Math.Abs(sezio.ar1 - area) / area < 0.02 && Math.Abs(sezio.iner2 - jx) / jx < 0.04) return true;
                    }
                    // On failure only the height is put back; the type is replaced by the generic
                    // name further down.
                    sezio.alte = altezza;
                }
            }
            else if (numcont == 1)
            {
                altezza = sezio.alte;
                larghezza = sezio.larg;
                // cerchio pieno
                if (Math.Abs(sezio.larg - sezio.alte) / sezio.larg < 0.02 && Math.Abs(jx - jy) / jy < 0.04)
                {
                    sezio.tipo = "O";
                    sezio.alte = 0.0;
                    sezio.larg = Math.Round(sezio.larg, 2);
                    sezio.Calgeo();
                    if (Math.Abs(sezio.ar1 - area) / area < 0.02 && Math.Abs(sezio.iner2 - jx) / jx < 0.04) return true;
                    // Width and height are restored so the rectangle test sees the bounding box,
                    // not the rounded diameter.
                    sezio.alte = altezza;
                    sezio.larg = larghezza;
                }

                // rettangolo
                if (Math.Abs(area - sezio.larg * sezio.alte) / area < 0.01)
                {
                    sezio.tipo = "R";
                    sezio.larg = Math.Round(sezio.larg, 2);
                    sezio.alte = Math.Round(sezio.alte, 2);
                    sezio.s1 = sezio.s2 = sezio.s3 = sezio.s4 = 0.0;
                    sezio.Calgeo();
                    return true;
                }

                // sezione a T
                CalcolaDim(npuntiin[0], contot, ingombro, ref bs, ref bi, ref hs, ref hd);
                sezio.tipo = "T";
                // A full-width bottom with equal side heights means the flange is at the bottom.
                // Calgeo draws the flange at the top, so with s1 the flange thickness and s2 the
                // web width, a match is stored with angle 180.
                if (Math.Abs(bi - sezio.larg) < 0.01 && Math.Abs(hs - hd) < 0.01)
                {
                    sezio.larg = Math.Round(sezio.larg, 2);
                    sezio.alte = Math.Round(sezio.alte, 2);
                    sezio.s1 = Math.Round(hs, 3);
                    sezio.s2 = Math.Round(bs, 3);
                    sezio.Calgeo();
                    // Calgeo fills iner3 for the horizontal axis and iner2 for the vertical one,
                    // hence jx is checked against iner3 and jy against iner2. Area and both
                    // moments must agree within 4%.
                    if (Math.Abs(area - sezio.ar1) / area < 0.04 && Math.Abs(jx - sezio.iner3) / jx < 0.04 && Math.Abs(jy - sezio.iner2) / jy < 0.04)
                    {
                        angle = 180.0;
                        return true;
                    }
                    // A rejected T restores the box size before the L test, which reuses bs, bi,
                    // hs and hd.
                    sezio.alte = altezza;
                    sezio.larg = larghezza;
                }
                else if (Math.Abs(bs - sezio.larg) < 0.01 && Math.Abs(hs - hd) < 0.01)
                {
                    // The flange is on top, as Calgeo draws it, so angle stays 0. Here the
                    // thicknesses are kept unrounded.
                    sezio.s1 = hs;
                    sezio.s2 = bi;
                    sezio.larg = Math.Round(sezio.larg, 2);
                    sezio.alte = Math.Round(sezio.alte, 2);
                    sezio.Calgeo();
                    if (Math.Abs(area - sezio.ar1) / area < 0.04 && Math.Abs(jx - sezio.iner3) / jx < 0.04 && Math.Abs(jy - sezio.iner2) / jy < 0.04) return true;
                    sezio.alte = altezza;
                    sezio.larg = larghezza;
                }

                // sezione a L
                sezio.tipo = "L";
                if (bs <= bi)
                {
                    if (hd < hs)
                    {
                        sezio.s1 = hd;
                        sezio.s2 = bs;
                    }
                    else
                    {
                        sezio.alte = bi;
                        sezio.larg = hd;
                        sezio.s1 = bs;
                        sezio.s2 = hs;
                        angle = 90.0;
                    }
                }
                else
                {
                    if (hd < hs)
                    {
                        sezio.alte = bs;
                        sezio.larg = hs;
                        sezio.s1 = bi;
                        sezio.s2 = hd;
                        angle = -90.0;
                    }
                    else
                    {
                        sezio.alte = hd;
                        sezio.larg = bs;
                        sezio.s1 = hs;
                        sezio.s2 = bi;
                        angle = 180.0;
                    }
                }
                sezio.Calgeo();
                // Area must agree within 4%. Only for angle 90 are the moments compared crosswise
                // (jx with iner2); otherwise jx goes with iner3, as for the T.
                if (Math.Abs(area - sezio.ar1) / area < 0.04)
                {
                    if (angle == 90.0)
                    {
                        if (Math.Abs(jx - sezio.iner2) / jx < 0.04 && Math.Abs(jy - sezio.iner3) / jy < 0.04) return true;
                    }
                    else
                    {
                        if (Math.Abs(jx - sezio.iner3) / jx < 0.04 && Math.Abs(jy - sezio.iner2) / jy < 0.04) return true;
                    }
                }
                // Failure restores the box size and clears angle before the generic case, which
                // overwrites the type and thicknesses.
                sezio.alte = altezza;
                sezio.larg = larghezza;
                angle = 0.0;
            }

            // sezione utente generica
            sezio.tipo = "U_" + FamInst.Name.Replace(' ', '_');
            // Generic section: U_ plus the instance name with spaces turned into underscores, cut
            // to 20 characters (MAXCONT). An instance named 'Beam 30x50' becomes U_Beam_30x50.
            if (sezio.tipo.Length > MAXCONT) sezio.tipo = sezio.tipo.Substring(0, MAXCONT);
            sezio.s1 = sezio.s2 = sezio.s3 = sezio.s4 = 0.0;
            // The generic section keeps the integrated values: area for all three areas, jy and jx
            // as iner2 and iner3, and a fixed torsional term of 1.0.
            sezio.ar1 = sezio.ar2 = sezio.ar3 = area;
            sezio.iner1 = 1.0;
            sezio.iner2 = jy;
            sezio.iner3 = jx;
            return true;
        }

        /// <summary>
        /// Larghezze delle ali superiore e inferiore e altezze dei lati sinistro e destro
        /// </summary>
        private static void CalcolaDim(int npunti, double[,] contorno, double[,] ingombro, ref double bs, ref double bi, ref double hs, ref double hd)
        {
            // Measures, along each side of the bounding box, the span covered by points of the
            // first contour that lie within 0.01 of that side: bs and bi are the top and bottom
            // widths, hd and hs the right and left heights. Only the first npunti rows of contorno
            // are read, so the contour must start at row 0. For a plain 20 by 30 rectangle the
            // results are 20, 20, 30 and 30.
            double[] latoSup = new double[2];
            double[] latoInf = new double[2];
            double[] latoDes = new double[2];
            double[] latoSin = new double[2];
            int i;
            // The ±1e20 start values let the first point found on a side set both ends of its
            // span. For a single contour, whose points also define the box, each side is touched
            // at least once.
            latoSup[0] = latoInf[0] = latoDes[0] = latoSin[0] = 1e+20;
            latoSup[1] = latoInf[1] = latoDes[1] = latoSin[1] = -1e+20;
            for (i = 0; i < npunti; i++)
            {
                if (Math.Abs(contorno[i, 1] - ingombro[1, 1]) < 0.01)
                {
                    if (contorno[i, 0] < latoSup[0]) latoSup[0] = contorno[i, 0];
                    if (contorno[i, 0] > latoSup[1]) latoSup[1] = contorno[i, 0];
                }
                if (Math.Abs(contorno[i, 1] - ingombro[0, 1]) < 0.01)
                {
                    if (contorno[i, 0] < latoInf[0]) latoInf[0] = contorno[i, 0];
                    if (contorno[i, 0] > latoInf[1]) latoInf[1] = contorno[i, 0];
                }
                if (Math.Abs(contorno[i, 0] - ingombro[1, 0]) < 0.01)
                {
                    if (contorno[i, 1] < latoDes[0]) latoDes[0] = contorno[i, 1];
                    if (contorno[i, 1] > latoDes[1]) latoDes[1] = contorno[i, 1];
                }
                if (Math.Abs(contorno[i, 0] - ingombro[0, 0]) < 0.01)
                {
                    if (contorno[i, 1] < latoSin[0]) latoSin[0] = contorno[i, 1];
                    if (contorno[i, 1] > latoSin[1]) latoSin[1] = contorno[i, 1];
                }
            }
            bs = latoSup[1] - latoSup[0];
            bi = latoInf[1] - latoInf[0];
            hd = latoDes[1] - latoDes[0];
            hs = latoSin[1] - latoSin[0];
        }

        /// <summary>
        /// Ricava il contorno della sezione dalla geometria dell'asta
        /// </summary>
        private bool DecodeFrameGeometry(Autodesk.Revit.Geometry.Element geomasta, Autodesk.Revit.Structural.Enums.StructuralType tipasta)
        {
            // Builds contours from the member's solid geometry. The inverse of the instance
            // transform (from the last instance found, otherwise the identity) is applied to
            // solids given directly. Solids taken from an instance's symbol geometry are already
            // in the family's own frame and use the identity. Each solid contributes at most its
            // first face through AddFirstFace, and fewer than three points in total means no
            // outline.
            Autodesk.Revit.Geometry.Instance istanza;
            Autodesk.Revit.Geometry.Element geomSimbolo;
            Autodesk.Revit.Geometry.Transform trasf;
            int quantipunti = 0;
            numcont = 0;
            trasf = Autodesk.Revit.Geometry.Transform.Identity;
            int icont;
            // Every count slot is cleared, not just the first numcont, so no count left from an
            // earlier section can be read.
            for (icont = 0; icont < MAXCONT; icont++) npuntiin[icont] = 0;

            // trasformazione inversa dell'istanza
            foreach (Autodesk.Revit.Geometry.GeometryObject oggetto in geomasta.Objects)
            {
                if (oggetto is Autodesk.Revit.Geometry.Instance)
                {
                    istanza = oggetto as Autodesk.Revit.Geometry.Instance;
                    Autodesk.Revit.Geometry.Transform trasfIstanza = istanza.Transform;
                    if (trasfIstanza != null) trasf = trasfIstanza.Inverse;
                }
            }

            foreach (Autodesk.Revit.Geometry.GeometryObject oggetto in geomasta.Objects)
            {
                if (oggetto is Autodesk.Revit.Geometry.Solid)
                {
                    AddFirstFace(oggetto as Autodesk.Revit.Geometry.Solid, tipasta, trasf, ref quantipunti);
                }
                else if (oggetto is Autodesk.Revit.Geometry.Instance)
                {
                    istanza = oggetto as Autodesk.Revit.Geometry.Instance;
                    geomSimbolo = istanza.SymbolGeometry;
                    if (geomSimbolo == null) continue;
                    if (istanza.SymbolGeometry.Objects.Size == 0) continue;
                    foreach (Autodesk.Revit.Geometry.GeometryObject oggSimbolo in istanza.SymbolGeometry.Objects)
                    {
                        if (oggSimbolo is Autodesk.Revit.Geometry.Solid)
                        {
                            AddFirstFace(oggSimbolo as Autodesk.Revit.Geometry.Solid, tipasta, Autodesk.Revit.Geometry.Transform.Identity, ref quantipunti);
                        }
                    }
                }
            }
            if (quantipunti < 3) return false;
            return true;
        }

        /// <summary>
        /// Aggiunge ai contorni i lati della prima faccia del solido, se ortogonale all'asse dell'asta
        /// </summary>
        private void AddFirstFace(Autodesk.Revit.Geometry.Solid solid, Autodesk.Revit.Structural.Enums.StructuralType tipasta, Autodesk.Revit.Geometry.Transform TrasfRif, ref int quantipunti)
        {
            // Examines only the first face of the solid: the return at the end of the loop body
            // leaves after that face whether or not it was planar. The face is taken as a section
            // face when every tessellated edge point has the same axis coordinate within 0.005 (Z
            // for columns, X for beams and braces). Its loops are then projected onto the other
            // two axes, X/Y or Y/Z, and each loop becomes one contour.
            if (TrasfRif == null) return;
            int ip, np, inizioCont;
            Autodesk.Revit.Geometry.XYZArray punti;
            Autodesk.Revit.Geometry.XYZ punto, puntoOrig;
            bool primo, piana;
            double quota = 0.0;
            double dx, dy;
            // Scratch buffer holding the filtered points of one edge before they are joined to the
            // contour.
            double[,] lato = new double[200, 2];

            foreach (Autodesk.Revit.Geometry.Face faccia in solid.Faces)
            {
                primo = true;
                piana = true;
                // controllo che tutti i punti della faccia siano alla stessa quota lungo l'asse
                foreach (Autodesk.Revit.Geometry.EdgeArray anello in faccia.EdgeLoops)
                {
                    foreach (Autodesk.Revit.Geometry.Edge spigolo in anello)
                    {
                        punti = spigolo.Tessellate();
                        foreach (Autodesk.Revit.Geometry.XYZ puntoLato in punti)
                        {
                            puntoOrig = puntoLato;
                            // Every point passes through TrasfRif first, so the axis test is made
                            // in the member's own frame.
                            punto = TrasfRif.OfPoint(ref puntoOrig);
                            if (primo)
                            {
                                switch (tipasta)
                                {
                                    case Autodesk.Revit.Structural.Enums.StructuralType.Column:
                                        quota = RvtToDolUnit.Lenght(punto.Z);
                                        break;
                                    case Autodesk.Revit.Structural.Enums.StructuralType.Beam:
                                    case Autodesk.Revit.Structural.Enums.StructuralType.Brace:
                                        quota = RvtToDolUnit.Lenght(punto.X);
                                        break;
                                }
                                primo = false;
                            }
                            else
                            {
                                switch (tipasta)
                                {
                                    case Autodesk.Revit.Structural.Enums.StructuralType.Column:
                                        if (Math.Abs(quota - RvtToDolUnit.Lenght(punto.Z)) > 0.005) piana = false;
                                        break;
                                    case Autodesk.Revit.Structural.Enums.StructuralType.Beam:
                                    case Autodesk.Revit.Structural.Enums.StructuralType.Brace:
                                        if (Math.Abs(quota - RvtToDolUnit.Lenght(punto.X)) > 0.005) piana = false;
                                        break;
                                }
                            }
                            // These three breaks leave the point, edge and loop loops as soon as
                            // one point lies off the plane.
                            if (!piana) break;
                        }
                        if (!piana) break;
                    }
                    if (!piana) break;
                }

                if (piana)
                {
                    foreach (Autodesk.Revit.Geometry.EdgeArray anello in faccia.EdgeLoops)
                    {
                        // inizioCont marks where this loop's points begin in contot, so the
                        // edge-joining tests below can look at both ends of the contour being
                        // built.
                        inizioCont = quantipunti;
                        foreach (Autodesk.Revit.Geometry.Edge spigolo in anello)
                        {
                            punti = spigolo.Tessellate();
                            np = 0;
                            for (ip = 0; ip < punti.Size; ip++)
                            {
                                // Reading stops once the point buffer or the contour count is one
                                // short of its limit. The loop in progress is then never entered
                                // in npuntiin or numcont, so every walk of contot by contour
                                // passes over its points.
                                if (quantipunti == MAXPNTCO - 1 || numcont == MAXCONT - 1) return;
                                puntoOrig = punti[ip];
                                punto = TrasfRif.OfPoint(ref puntoOrig);
                                switch (tipasta)
                                {
                                    case Autodesk.Revit.Structural.Enums.StructuralType.Column:
                                        lato[np, 0] = RvtToDolUnit.Lenght(punto.X);
                                        lato[np, 1] = RvtToDolUnit.Lenght(punto.Y);
                                        break;
                                    case Autodesk.Revit.Structural.Enums.StructuralType.Beam:
                                    case Autodesk.Revit.Structural.Enums.StructuralType.Brace:
                                        lato[np, 0] = RvtToDolUnit.Lenght(punto.Y);
                                        lato[np, 1] = RvtToDolUnit.Lenght(punto.Z);
                                        break;
                                }
                                // The first and last tessellation points of an edge are always
                                // kept so the edge still meets its neighbours. An inner point is
                                // kept only when it is more than 0.01 from the last kept point
                                // and, once three points are kept, also from the one before that.
                                if (ip == 0 || ip == punti.Size - 1) np++;
                                else
                                {
                                    // scarto i punti troppo vicini
                                    dx = lato[np, 0] - lato[np - 1, 0];
                                    dy = lato[np, 1] - lato[np - 1, 1];
                                    if (Math.Sqrt(dx * dx + dy * dy) > 0.01)
                                    {
                                        if (np > 2)
                                        {
                                            dx = lato[np, 0] - lato[np - 2, 0];
                                            dy = lato[np, 1] - lato[np - 2, 1];
                                            if (Math.Sqrt(dx * dx + dy * dy) > 0.01) np++;
                                        }
                                        else np++;
                                    }
                                }
                            }

                            // Edges arrive in no fixed order or direction. An edge of two or more
                            // points is appended forwards when its start meets the contour's last
                            // point, appended backwards when its end does, or put in front when
                            // its end meets the contour's first point. Within 0.01 counts as
                            // meeting, and an edge that meets none of these is left out.
                            if (np > 1)
                            {
                                if (quantipunti - inizioCont == 0)
                                {
                                    // primo lato del contorno
                                    for (ip = 0; ip < np; ip++)
                                    {
                                        contot[quantipunti, 0] = lato[ip, 0];
                                        contot[quantipunti, 1] = lato[ip, 1];
                                        quantipunti = quantipunti + 1;
                                    }
                                }
                                else
                                {
                                    dx = contot[quantipunti - 1, 0] - lato[0, 0];
                                    dy = contot[quantipunti - 1, 1] - lato[0, 1];
                                    if (Math.Sqrt(dx * dx + dy * dy) < 0.01)
                                    {
                                        // il lato prosegue dall'ultimo punto
                                        for (ip = 1; ip < np; ip++)
                                        {
                                            contot[quantipunti, 0] = lato[ip, 0];
                                            contot[quantipunti, 1] = lato[ip, 1];
                                            quantipunti = quantipunti + 1;
                                        }
                                    }
                                    else
                                    {
                                        dx = contot[quantipunti - 1, 0] - lato[np - 1, 0];
                                        dy = contot[quantipunti - 1, 1] - lato[np - 1, 1];
                                        if (Math.Sqrt(dx * dx + dy * dy) < 0.01)
                                        {
                                            // il lato prosegue dall'ultimo punto, ma al contrario
                                            for (ip = np - 2; ip >= 0; ip--)
                                            {
                                                contot[quantipunti, 0] = lato[ip, 0];
                                                contot[quantipunti, 1] = lato[ip, 1];
                                                quantipunti = quantipunti + 1;
                                            }
                                        }
                                        else
                                        {
                                            // Example of front insertion: the contour A,B,C sits
                                            // in rows 0-2 and the edge is D,E,A (np = 3). A,B,C
                                            // move to rows 2-4, then D and E fill rows 0-1. The
                                            // result is D,E,A,B,C with quantipunti 5, and the
                                            // shared point A appears only once.
                                            dx = contot[inizioCont, 0] - lato[np - 1, 0];
                                            dy = contot[inizioCont, 1] - lato[np - 1, 1];
                                            if (Math.Sqrt(dx * dx + dy * dy) < 0.01)
                                            {
                                                // il lato precede il primo punto
                                                for (ip = quantipunti - 1; ip >= inizioCont; ip--)
                                                {
                                                    // The points of this contour move up by np - 1 slots to make
                                                    // room in front for the new edge. Shifting starts
                                                    // from the last point so nothing is overwritten
                                                    // before it has been moved.
                                                    contot[ip + np - 1, 0] = contot[ip, 0];
                                                    contot[ip + np - 1, 1] = contot[ip, 1];
                                                }
                                                for (ip = 0; ip < np - 1; ip++)
                                                {
                                                    contot[inizioCont + ip, 0] = lato[ip, 0];
                                                    contot[inizioCont + ip, 1] = lato[ip, 1];
                                                    quantipunti = quantipunti + 1;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Closes the contour by dropping a last point within 0.01 of the first. A
                        // contour needs more than three points to be kept; otherwise quantipunti
                        // falls back to inizioCont and the next loop reuses its rows.
                        npuntiin[numcont] = quantipunti - inizioCont;
                        dx = contot[inizioCont, 0] - contot[quantipunti - 1, 0];
                        dy = contot[inizioCont, 1] - contot[quantipunti - 1, 1];
                        if (Math.Sqrt(dx * dx + dy * dy) < 0.01)
                        {
                            npuntiin[numcont]--;
                            quantipunti = quantipunti - 1;
                        }
                        if (npuntiin[numcont] > 3) numcont++;
                        else quantipunti = inizioCont;
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Signed area as the sum of trapezoids under each edge, ∮y dx, including the closing edge
        /// back to the first vertex. It is positive for clockwise order with y pointing up: the
        /// square (0,0),(0,1),(1,1),(1,0) gives +1, and the same points reversed give −1.
        /// </summary>
        private static double AreaCont(double[,] vetver, int nvert)
        {
            int i;
            double area = 0.0;
            for (i = 0; i < nvert - 1; i++)
            {
                area += (vetver[i, 1] + vetver[i + 1, 1]) * (vetver[i + 1, 0] - vetver[i, 0]) * 0.5;
            }
            // After the loop i equals nvert − 1, so this term is the closing edge.
            area += (vetver[i, 1] + vetver[0, 1]) * (vetver[0, 0] - vetver[i, 0]) * 0.5;
            return area;
        }

        /// <summary>
        /// Distingue i contorni pieni da quelli vuoti e ne orienta il verso
        /// </summary>
        private void Pievuo()
        {
            // Decides which contours are material and which are holes, then reverses point order
            // in place so filled contours have positive AreaCont and holes negative. A contour all
            // of whose points GeoUtils.Seinte accepts against another contour becomes a hole, and
            // that other contour becomes filled. A contour lying wholly in none of the others is
            // filled. For a tube, the inner ring becomes a hole and the outer ring stays filled.
            // Contours of exactly two points take part in neither test nor reorientation.
            int i, icont, inizio, ip, np, jcont, inizio2, jp, np2, interni;
            double area;
            bool[] pieno = new bool[MAXCONT];
            bool[] invertito = new bool[MAXCONT];
            double[,] cont1 = new double[MAXPNTCO, 2];
            double[,] cont2 = new double[MAXPNTCO, 2];

            inizio = 0;
            for (i = 0; i < numcont; i++)
            {
                pieno[i] = false;
                invertito[i] = false;
            }

            for (icont = 0; icont < numcont; icont++)
            {
                np = 0;
                for (ip = inizio; ip < inizio + npuntiin[icont]; ip++)
                {
                    cont1[np, 0] = contot[ip, 0];
                    cont1[np, 1] = contot[ip, 1];
                    np++;
                }
                inizio2 = 0;
                short esterni = 0;
                for (jcont = 0; jcont < numcont; jcont++)
                {
                    if (jcont != icont)
                    {
                        np2 = 0;
                        for (jp = inizio2; jp < inizio2 + npuntiin[jcont]; jp++)
                        {
                            cont2[np2, 0] = contot[jp, 0];
                            cont2[np2, 1] = contot[jp, 1];
                            np2++;
                        }
                        if (npuntiin[icont] != 2 && npuntiin[jcont] != 2)
                        {
                            interni = 0;
                            for (i = 0; i < npuntiin[icont]; i++)
                            {
                                if (GeoUtils.Seinte(cont1[i, 0], cont1[i, 1], cont2, npuntiin[jcont])) interni++;
                            }
                            if (interni == npuntiin[icont])
                            {
                                pieno[icont] = false;
                                pieno[jcont] = true;
                            }
                            else esterni++;
                        }
                    }
                    inizio2 += npuntiin[jcont];
                }
                // esterni counts the other contours that do not wholly contain this one; reaching
                // numcont − 1 means the contour lies inside none of them.
                if (esterni == numcont - 1 && npuntiin[icont] != 2)
                {
                    pieno[icont] = true;
                }
                inizio += npuntiin[icont];
            }
            // A single contour has nothing to lie inside and is marked filled.
            if (numcont == 1) pieno[0] = true;

            // i contorni pieni vanno percorsi in un verso, i vuoti nell'altro
            inizio = 0;
            for (icont = 0; icont < numcont; icont++)
            {
                if (npuntiin[icont] != 2)
                {
                    np = 0;
                    for (ip = inizio; ip < inizio + npuntiin[icont]; ip++)
                    {
                        cont1[np, 0] = contot[ip, 0];
                        cont1[np, 1] = contot[ip, 1];
                        np++;
                    }
                    area = AreaCont(cont1, npuntiin[icont]);
                    // When the orientation is wrong, the saved copy is written back from the end,
                    // so A,B,C,D becomes D,C,B,A in the same rows.
                    if (pieno[icont] && area < 0.0 || !pieno[icont] && area > 0.0)
                    {
                        np = 0;
                        invertito[icont] = true;
                        for (ip = inizio + npuntiin[icont] - 1; ip >= inizio; ip--)
                        {
                            contot[ip, 0] = cont1[np, 0];
                            contot[ip, 1] = cont1[np, 1];
                            np++;
                        }
                    }
                }
                inizio += npuntiin[icont];
            }
        }

        /// <summary>
        /// Bounding box of all contours: ingsez[0,*] receives the minimum x and y, ingsez[1,*] the
        /// maximum. With no points it keeps ±1e20.
        /// </summary>
        private static void CalcolaIngombro(int numcont, int[] npnt, double[,] ingsez, double[,] contorno)
        {
            int icont, ip;
            int ipunto = 0;
            ingsez[0, 0] = ingsez[0, 1] = 1e+20;
            ingsez[1, 0] = ingsez[1, 1] = -1e+20;
            for (icont = 0; icont < numcont; icont++)
            {
                for (ip = 0; ip < npnt[icont]; ip++)
                {
                    if (contorno[ipunto, 0] < ingsez[0, 0]) ingsez[0, 0] = contorno[ipunto, 0];
                    if (contorno[ipunto, 1] < ingsez[0, 1]) ingsez[0, 1] = contorno[ipunto, 1];
                    if (contorno[ipunto, 0] > ingsez[1, 0]) ingsez[1, 0] = contorno[ipunto, 0];
                    if (contorno[ipunto, 1] > ingsez[1, 1]) ingsez[1, 1] = contorno[ipunto, 1];
                    ipunto++;
                }
            }
        }

        /// <summary>
        /// Adds to Area, Sx and Sy the integrals ∫y dx, ∫y²/2 dx and ∫xy dx along each edge of one
        /// closed contour; the modulo makes the last edge wrap to the first point. By Green's
        /// theorem these are the contour's area and its first moments about the x and y axes,
        /// signed by traversal direction. Vertical edges contribute nothing to these integrals and
        /// are skipped, which also avoids dividing by a zero run.
        /// </summary>
        private static void Calc_ASxSy(double[,] contpnt, int startingpoint, int Npnt, ref double Area, ref double Sx, ref double Sy)
        {
            int ip1, ip2, i;
            double x1, y1, x2, y2;
            double[] pot;
            double pendenza = 0.0;
            pot = new double[3];
            for (i = 0; i < Npnt; i++)
            {
                ip1 = startingpoint + i;
                ip2 = startingpoint + (i + 1) % Npnt;
                x1 = contpnt[ip1, 0];
                y1 = contpnt[ip1, 1];
                x2 = contpnt[ip2, 0];
                y2 = contpnt[ip2, 1];
                pot[0] = x2 - x1;
                if (Math.Abs(pot[0]) >= 1e-06)
                {
                    // With slope m = dy/dx, pot[1] becomes m·dx²/2 and pot[2] becomes m·dx³/3. For
                    // the edge (0,30)→(20,30), m = 0, so Area gains 30·20 = 600, Sx gains 900·20/2
                    // = 9000 and Sy gains 30·20·20/2 = 6000.
                    pendenza = (y2 - y1) / pot[0];
                    int k;
                    for (k = 1; k < 3; k++) pot[k] = pot[0] * pot[k - 1];
                    for (k = 1; k < 3; k++) pot[k] = pendenza * pot[k] / (k + 1);
                    Area = Area + y1 * pot[0] + pot[1];
                    Sx = Sx + (y1 * y1 * pot[0] + 2.0 * y1 * pot[1] + pot[2] * pendenza) / 2.0;
                    Sy = Sy + y1 * (x2 + x1) * pot[0] / 2.0 + x1 * pot[1] + pot[2];
                }
            }
        }

        /// <summary>
        /// Adds the second moments of one contour, Jy = ∫x²y dx, Jxy = ∫x·y²/2 dx and Jx = ∫y³/3
        /// dx, writing each edge as the line y = q + m·x. Like Calc_ASxSy, it adds into its ref
        /// arguments and skips vertical edges. The results are about the origin, which FromRevit
        /// has already moved to the centroid.
        /// </summary>
        private static void Calc_JxJyJxy(double[,] contpnt, int startingpoint, int Npnt, ref double Jx, ref double Jy, ref double Jxy)
        {
            int i, ip1, ip2;
            double x1, y1, x2, y2, dx, pendenza;
            double[] potQ = new double[4];
            double[] potX2 = new double[4];
            double[] potX1 = new double[4];
            double[] diffPot = new double[4];
            for (i = 0; i < Npnt; i++)
            {
                ip1 = startingpoint + i;
                ip2 = startingpoint + (i + 1) % Npnt;
                x1 = contpnt[ip1, 0];
                y1 = contpnt[ip1, 1];
                x2 = contpnt[ip2, 0];
                y2 = contpnt[ip2, 1];
                dx = x2 - x1;
                if (Math.Abs(dx) >= 1e-08)
                {
                    potX2[0] = x2;
                    potX1[0] = x1;
                    diffPot[0] = dx;
                    pendenza = (y2 - y1) / (x2 - x1);
                    potQ[0] = y1 - pendenza * x1;
                    for (int k = 1; k < 4; k++)
                    {
                        potX2[k] = potX2[k - 1] * x2;
                        potX1[k] = potX1[k - 1] * x1;
                        // diffPot[k] is (x2^(k+1) − x1^(k+1))/(k+1), the integral of x^k over the
                        // edge, and potQ[k] is q^(k+1), so each moment is a short polynomial in
                        // these terms.
                        diffPot[k] = (potX2[k] - potX1[k]) / (k + 1);
                        potQ[k] = potQ[0] * potQ[k - 1];
                    }
                    Jy = Jy + potQ[0] * diffPot[2] + pendenza * diffPot[3];
                    Jxy = Jxy + (potQ[1] * diffPot[1] + 2.0 * pendenza * potQ[0] * diffPot[2] + pendenza * pendenza * diffPot[3]) / 2.0;
                    Jx = Jx + (potQ[2] * diffPot[0] + 3.0 * pendenza * potQ[1] * diffPot[1] + 3.0 * pendenza * pendenza * potQ[0] * diffPot[2] + pendenza * pendenza * pendenza * diffPot[3]) / 3.0;
                }
            }
        }

        /// <summary>
        /// Angolo degli assi principali e momenti principali d'inerzia
        /// </summary>
        private static void Calc_phi(double JxxG, double JxyG, double JyyG, ref double phi, ref double J1, ref double J2)
        {
            // Principal directions come from tan 2φ = −2Jxy/(Jx − Jy), with J1,2 = (Jx+Jy)/2 ±
            // √((Jx−Jy)² + 4Jxy²)/2. When Jx and Jy agree within 0.01 the arctangent is avoided:
            // the angle is 0 if Jxy is also negligible, otherwise 45° with the sign opposite to
            // Jxy. Example: Jx 300, Jy 100 and Jxy 100 give φ = −π/8, J1 ≈ 341.4 and J2 ≈ 58.6.
            double angolo;
            double somma = JxxG + JyyG;
            double diff = JxxG - JyyG;
            if (Math.Abs(diff) < 0.01)
            {
                if (Math.Abs(JxyG) < 0.01) angolo = 0.0;
                else
                {
                    if (JxyG > 0.0)
                    {
                        angolo = -Math.PI / 4.0;
                    }
                    else
                    {
                        angolo = Math.PI / 4.0;
                    }
                }
            }
            else
            {
                angolo = Math.Atan(-2.0 * JxyG / (JxxG - JyyG));
                angolo /= 2.0;
            }
            phi = angolo;
            diff = diff * diff + 4.0 * JxyG * JxyG;
            J1 = somma / 2.0 + Math.Sqrt(diff) / 2.0;
            J2 = somma / 2.0 - Math.Sqrt(diff) / 2.0;
        }

        /// <summary>
        /// Moves every point of all NCont contours by (−X, −Y), walking the buffer contour by
        /// contour.
        /// </summary>
        private static void trasla(ref double[,] Matxyr, int[] Npunti, int NCont, double X, double Y)
        {
            int icont, ip;
            int ipunto = 0;
            for (icont = 0; icont < NCont; icont++)
            {
                for (ip = 0; ip < Npunti[icont]; ip++)
                {
                    Matxyr[ipunto, 0] = Matxyr[ipunto, 0] - X;
                    Matxyr[ipunto, 1] = Matxyr[ipunto, 1] - Y;
                    ipunto++;
                }
            }
        }

        /// <summary>
        /// Rotates each point clockwise by angolo radians, which equals expressing it in axes
        /// turned counterclockwise by angolo. With angolo = π/2, the point (1,0) becomes (0,−1).
        /// </summary>
        private static void ruota(ref double[,] Matxyr, int[] Npunti, int NCont, double angolo)
        {
            int icont, ip;
            int ipunto = 0;
            for (icont = 0; icont < NCont; icont++)
            {
                for (ip = 0; ip < Npunti[icont]; ip++)
                {
                    double xr = Matxyr[ipunto, 0] * Math.Cos(angolo) + Matxyr[ipunto, 1] * Math.Sin(angolo);
                    double yr = -Matxyr[ipunto, 0] * Math.Sin(angolo) + Matxyr[ipunto, 1] * Math.Cos(angolo);
                    Matxyr[ipunto, 0] = xr;
                    Matxyr[ipunto, 1] = yr;
                    ipunto++;
                }
            }
        }

        /// <summary>
        /// Inerzia torsionale di un rettangolo
        /// </summary>
        public static double Fjtors(double Aa, double Bb)
        {
            // Torsion constant of a solid rectangle from its half sides a ≥ b: a·b³·(16/3 −
            // 3.36·(b/a)·(1 − (b/a)⁴/12)). The order of the sides does not matter, and a zero side
            // returns 0, so absent walls add nothing. A 10 by 10 square gives about 1408.
            if (Aa == 0.0 || Bb == 0.0) return 0.0;
            double semiMax, semiMin;
            if (Aa > Bb)
            {
                semiMax = Aa / 2.0;
                semiMin = Bb / 2.0;
            }
            else
            {
                semiMax = Bb / 2.0;
                semiMin = Aa / 2.0;
            }
            return semiMax * Math.Pow(semiMin, 3.0) * (5.3333 - 3.36 * semiMin / semiMax * (1.0 - Math.Pow(semiMin / semiMax, 4.0) / 12.0));
        }

        /// <summary>
        /// ac_1, scx_1, scy_1, icy_1 and icx_1 integrate one polygon whose arrays hold nrover
        /// vertices plus a closing copy of the first at index nrover, which j = i + 1 reaches on
        /// the last edge. ac_1 is ∮y dx, the same signed area as AreaCont.
        /// </summary>
        public static double ac_1(double[] x, double[] y, int nrover)
        {
            double area = 0.0;
            for (int i = 0; i <= nrover - 1; i++)
            {
                int j = i + 1;
                area += (y[i] + y[j]) * (x[j] - x[i]) / 2.0;
            }
            return area;
        }

        /// <summary>
        /// First moment about the x axis, ∫y²/2 dx per edge, in the closed form (yi² + yi·yj +
        /// yj²)·dx/6.
        /// </summary>
        public static double scx_1(double[] x, double[] y, int nrover)
        {
            double statico = 0.0;
            double yi2, yj2;
            int i;
            for (i = 0; i <= nrover - 1; i++)
            {
                int j = i + 1;
                yj2 = y[j] * y[j];
                yi2 = y[i] * y[i];
                statico += (yj2 + y[j] * y[i] + yi2) * (x[j] - x[i]) / 6.0;
            }
            return statico;
        }

        /// <summary>
        /// First moment about the y axis, ∫x·y dx per edge, written as dx·((yi + 2yj)·dx/6 + xi·(yi
        /// + yj)/2).
        /// </summary>
        public static double scy_1(double[] x, double[] y, int nrover)
        {
            double statico = 0.0;
            for (int i = 0; i <= nrover - 1; i++)
            {
                int j = i + 1;
                statico += (x[j] - x[i]) * ((y[i] + 2.0 * y[j]) * (x[j] - x[i]) / 6.0 + x[i] * (y[j] + y[i]) / 2.0);
            }
            return statico;
        }

        /// <summary>
        /// Second moment about the y axis, ∫x²y dx per edge. Edges with |dx| ≤ 1e-5 are skipped,
        /// since their slope is undefined and they add nothing.
        /// </summary>
        public static double icy_1(double[] x, double[] y, int nrover)
        {
            double inerzia = 0.0;
            double xi3, xi4, xj3, xj4;
            int i;
            for (i = 0; i <= nrover - 1; i++)
            {
                int j = i + 1;
                if (Math.Abs(x[j] - x[i]) > 1e-05)
                {
                    xi3 = x[i] * x[i] * x[i];
                    xi4 = x[i] * xi3;
                    xj3 = x[j] * x[j] * x[j];
                    xj4 = x[j] * xj3;
                    inerzia = inerzia + y[i] / 3.0 * (xj3 - xi3) + (y[j] - y[i]) / (x[j] - x[i]) * (0.25 * (xj4 - xi4) - x[i] / 3.0 * (xj3 - xi3));
                }
            }
            return inerzia;
        }

        /// <summary>
        /// Second moment about the x axis, ∫y³/3 dx per edge, as (yi³ + yi²·yj + yi·yj² +
        /// yj³)·dx/12.
        /// </summary>
        public static double icx_1(double[] x, double[] y, int nrover)
        {
            double inerzia = 0.0;
            double yi3, yi2, yj3, yj2;
            int i;
            for (i = 0; i <= nrover - 1; i++)
            {
                int j = i + 1;
                yi2 = y[i] * y[i];
                yi3 = yi2 * y[i];
                yj2 = y[j] * y[j];
                yj3 = yj2 * y[j];
                inerzia += (yi3 + yi2 * y[j] + y[i] * yj2 + yj3) * (x[j] - x[i]) / 12.0;
            }
            return inerzia;
        }

        /// <summary>
        /// Area, baricentro e momenti d'inerzia baricentrici di un poligono
        /// </summary>
        public static void inerzi(int nrover, double[] x, double[] y, ref double area, ref double xbar, ref double ybar, ref double jx0, ref double jy0)
        {
            // Moments come out about the polygon's own origin and are moved to the centroid with
            // the parallel-axis rule J0 = J − A·d². Calgeo passes iner3 as jx0 and iner2 as jy0.
            // For Calgeo's 20 by 30 rectangle, area 600 and centroid (10, −15) give jx0 =
            // 20·30³/12 = 45000 and jy0 = 30·20³/12 = 20000.
            area = ac_1(x, y, nrover);
            double sx = scx_1(x, y, nrover);
            double sy = scy_1(x, y, nrover);
            double jx;
            double jy = icy_1(x, y, nrover);
            jx = icx_1(x, y, nrover);
            ybar = sx / area;
            xbar = sy / area;
            jx0 = jx - area * ybar * ybar;
            jy0 = jy - area * xbar * xbar;
        }

        /// <summary>
        /// Calcola aree e inerzie in base al tipo di sezione
        /// </summary>
        public void Calgeo()
        {
            // Recomputes areas and moments from tipo and the dimensions, so FromRevit can compare
            // a guessed shape with the integrated outline. Polygon shapes are written as vertex
            // lists with a closing copy of the first vertex and passed to inerzi, while circles
            // use closed formulas. L, C and B share the wall-based layout after the switch. Any
            // other code, such as the P_ and U_ types, leaves every value unchanged.
            int nver;
            double[] x = new double[14];
            double[] y = new double[14];
            double xg, yg, sup, des, inf, sin, mediaOriz, mediaVert, lunghAnima;
            switch (tipo)
            {
                case "R":
                    nver = 4;
                    x[0] = 0.0;
                    y[0] = -alte;
                    x[1] = 0.0;
                    y[1] = 0.0;
                    x[2] = larg;
                    y[2] = 0.0;
                    x[3] = larg;
                    y[3] = -alte;
                    x[nver] = x[0];
                    y[nver] = y[0];
                    // ar2 and ar3 are derived from the box product before inerzi overwrites ar1
                    // with the polygon area, which for a rectangle is the same value.
                    ar1 = larg * alte;
                    ar2 = ar1 / 1.2;
                    ar3 = ar2;
                    iner1 = Fjtors(larg, alte);
                    xg = 0.0;
                    yg = 0.0;
                    inerzi(nver, x, y, ref ar1, ref xg, ref yg, ref iner3, ref iner2);
                    return;
                case "L":
                case "C":
                case "B":
                    break;
                case "O":
                    // larg is the diameter: area πD²/4, polar moment πD⁴/32 in iner1, and half of
                    // that, πD⁴/64, about each diameter. The partial areas are 90% of the area.
                    ar1 = Math.PI * Math.Pow(larg, 2.0) / 4.0;
                    ar2 = ar1 * 0.9;
                    ar3 = ar2;
                    iner1 = Math.PI * Math.Pow(larg, 4.0) / 32.0;
                    iner2 = iner1 / 2.0;
                    iner3 = iner2;
                    return;
                case "H":
                    // Annulus with larg as outer and alte as inner diameter: the inner circle's
                    // area and polar moment are subtracted from the outer one's.
                    ar1 = Math.PI * Math.Pow(larg, 2.0) / 4.0;
                    iner1 = Math.PI * Math.Pow(larg, 4.0) / 32.0;
                    ar1 -= Math.PI * Math.Pow(alte, 2.0) / 4.0;
                    iner1 -= Math.PI * Math.Pow(alte, 4.0) / 32.0;
                    ar2 = ar1 * 0.9;
                    ar3 = ar2;
                    iner2 = iner1 / 2.0;
                    iner3 = iner2;
                    return;
                case "T":
                    // T with the flange on top, from y = 0 to −s1 across the full width, and a web
                    // of width s2 centred below it down to −alte.
                    nver = 8;
                    x[0] = 0.0;
                    y[0] = 0.0;
                    x[1] = larg;
                    y[1] = 0.0;
                    x[2] = larg;
                    y[2] = -s1;
                    x[3] = (larg + s2) / 2.0;
                    y[3] = -s1;
                    x[4] = x[3];
                    y[4] = -alte;
                    x[5] = (larg - s2) / 2.0;
                    y[5] = -alte;
                    x[6] = x[5];
                    y[6] = -s1;
                    x[7] = 0.0;
                    y[7] = -s1;
                    x[nver] = x[0];
                    y[nver] = y[0];
                    // For torsion the web length reaches only to mid-flange. After inerzi, ar1 is
                    // replaced by the equal sum of flange and web, ar2 becomes the web over the
                    // full height and ar3 the flange.
                    lunghAnima = alte - s1 / 2.0;
                    iner1 = Fjtors(larg, s1) + Fjtors(lunghAnima, s2);
                    xg = 0.0;
                    yg = 0.0;
                    inerzi(nver, x, y, ref ar1, ref xg, ref yg, ref iner3, ref iner2);
                    ar1 = larg * s1 + (alte - s1) * s2;
                    ar2 = alte * s2;
                    ar3 = larg * s1;
                    return;
                case "I":
                    nver = 12;
                    x[0] = 0.0;
                    y[0] = 0.0;
                    x[1] = larg;
                    y[1] = 0.0;
                    x[2] = larg;
                    y[2] = -s2;
                    x[3] = (larg + s3) / 2.0;
                    y[3] = -s2;
                    x[4] = x[3];
                    y[4] = -alte + s4;
                    x[5] = (larg + s1) / 2.0;
                    y[5] = -alte + s4;
                    x[6] = x[5];
                    y[6] = -alte;
                    x[7] = (larg - s1) / 2.0;
                    y[7] = -alte;
                    x[8] = x[7];
                    y[8] = -alte + s4;
                    x[9] = (larg - s3) / 2.0;
                    y[9] = -alte + s4;
                    x[10] = x[9];
                    y[10] = -s2;
                    x[11] = 0.0;
                    y[11] = -s2;
                    x[nver] = x[0];
                    y[nver] = y[1];
                    // Torsion adds three rectangles: the top flange, the web measured between
                    // flange mid-lines, and the bottom flange.
                    lunghAnima = alte - (s2 + s4) / 2.0;
                    iner1 = Fjtors(larg, s2) + Fjtors(lunghAnima, s3) + Fjtors(s1, s4);
                    xg = 0.0;
                    yg = 0.0;
                    inerzi(nver, x, y, ref ar1, ref xg, ref yg, ref iner3, ref iner2);
                    ar1 = larg * s2 + s1 * s4 + (alte - s2 - s4) * s3;
                    ar2 = alte * s3;
                    ar3 = larg * s2 + s1 * s4;
                    return;
                default:
                    return;
            }

            // sezioni a L, a C e scatolari
            if (tipo != "L")
            {
                // A channel has no right wall, so s2 is set to 0 in the field itself. For B and C
                // the walls are s1 top, s2 right, s3 bottom and s4 left. An L keeps only the
                // bottom (s1) and left (s2) walls.
                if (tipo == "C") s2 = 0.0;
                sup = s1;
                des = s2;
                inf = s3;
                sin = s4;
            }
            else
            {
                sup = 0.0;
                des = 0.0;
                inf = s1;
                sin = s2;
            }
            // One polygon traces the outer rectangle clockwise, returns to its first corner, then
            // traces the inner void counterclockwise and returns again. The inner part adds
            // negative area and the two joining edges cancel, so the result is the outer area
            // minus the void. With zero top and right walls the void opens out as an L; with only
            // a zero right wall it opens as a C.
            nver = 10;
            x[0] = 0.0;
            y[0] = -alte;
            x[1] = 0.0;
            y[1] = 0.0;
            x[2] = larg;
            y[2] = 0.0;
            x[3] = larg;
            y[3] = -alte;
            x[4] = x[0];
            y[4] = y[0];
            x[5] = sin;
            y[5] = inf - alte;
            x[6] = larg - des;
            y[6] = inf - alte;
            x[7] = larg - des;
            y[7] = -sup;
            x[8] = sin;
            y[8] = -sup;
            x[9] = x[5];
            y[9] = y[5];
            x[nver] = x[0];
            y[nver] = y[0];
            xg = 0.0;
            yg = 0.0;
            inerzi(nver, x, y, ref ar1, ref xg, ref yg, ref iner3, ref iner2);
            // ar2 counts both vertical walls over the full height and ar3 both horizontal walls
            // over the full width. ar1 replaces the polygon area with the same total, counting the
            // corner overlaps once.
            ar2 = alte * (des + sin);
            ar3 = larg * (sup + inf);
            ar1 = larg * (sup + inf) + (alte - (sup + inf)) * (des + sin);
            // Box section uses a closed-wall formula on the rectangle between wall mid-lines:
            // (b·h)²/(b + h)·(tv + th). For a uniform thickness t this equals 4A²t/p. Walls 2
            // thick on a 20 by 30 box give an 18 by 28 mid-line rectangle with A = 504, and
            // 504²/46·4 ≈ 22088.
            if (tipo == "B")
            {
                mediaVert = (sup + inf) / 2.0;
                mediaOriz = (des + sin) / 2.0;
                iner1 = Math.Pow((larg - mediaOriz) * (alte - mediaVert), 2.0) / (larg - mediaOriz + alte - mediaVert) * (mediaVert + mediaOriz);
            }
            else
            {
                // Open L and C sections sum the four walls as thin rectangles along their
                // mid-lines. Walls of zero thickness add 0 through Fjtors.
                lunghAnima = alte - (sup + inf) / 2.0;
                double lunghAla = larg - (des + sin) / 2.0;
                iner1 = Fjtors(lunghAla, sup) + Fjtors(lunghAla, inf) + Fjtors(lunghAnima, des) + Fjtors(lunghAnima, sin);
            }
        }

        /// <summary>
        /// Cerca un profilo di acciaio nell'archivio dei profili
        /// </summary>
        private bool TrovaProfilo(string filnamprof, double large, double alte, double area, double Jx, double Jy, double Jxy)
        {
            // Scans a steel profile table line by line for a row that matches the integrated
            // section. Blank lines and lines starting with * or % are skipped, and the first
            // letter of the first token picks the family and its column layout. Length columns are
            // multiplied by 0.1 before comparison, while areas and moments are used as read. A
            // match rewrites type, size, areas, moments and thicknesses and returns true; a
            // missing file, no match or any parse error returns false.
            if (File.Exists(filnamprof))
            {
                try
                {
                    string[] campi;
                    double altProf, largProf, areaProf, jxProf, jyProf, spessAnima, spessAla, raggio, spess3, spess2, spess4;
                    using (StreamReader sr = new StreamReader(filnamprof))
                    {
                        string riga;
                        while ((riga = sr.ReadLine()) != null)
                        {
                            if (riga.Length > 0 && riga[0] != '*' && riga[0] != '%' && riga[0] != '\n')
                            {
                                campi = riga.Split(DolRead.delChars, StringSplitOptions.RemoveEmptyEntries);
                                switch (campi[0][0])
                                {
                                    case 'D':
                                    case 'H':
                                    case 'I':
                                    case 'M':
                                    case 'W':
                                        // Doubly symmetric families need a negligible product of
                                        // inertia, so a row is passed over when it exceeds 1.
                                        // Height and width must be within 2%, area within 5% and
                                        // both moments within 10%, each relative to the table
                                        // value.
                                        if (Math.Abs(Jxy) > 1.0)
                                        {
                                            break;
                                        }
                                        altProf = 0.1 * Convert.ToDouble(campi[17]);
                                        largProf = 0.1 * Convert.ToDouble(campi[18]);
                                        if (Math.Abs(alte - altProf) / altProf < 0.02 && Math.Abs(large - largProf) / largProf < 0.02)
                                        {
                                            areaProf = Convert.ToDouble(campi[2]);
                                            if (Math.Abs(area - areaProf) / areaProf < 0.05)
                                            {
                                                jxProf = Convert.ToDouble(campi[3]);
                                                jyProf = Convert.ToDouble(campi[6]);
                                                if (Math.Abs(Jx - jxProf) / jxProf < 0.1 && Math.Abs(Jy - jyProf) / jyProf < 0.1)
                                                {
                                                    // The parameter alte shadows the field. The plain
                                                    // assignment updates the parameter, which later
                                                    // lines use as the profile height, and this.alte
                                                    // sets the field. larg has no parameter of that
                                                    // name, so it is the field.
                                                    tipo = "P_" + campi[0] + campi[1];
                                                    larg = largProf;
                                                    alte = altProf;
                                                    this.alte = altProf;
                                                    ar1 = areaProf;
                                                    iner3 = jxProf;
                                                    iner2 = jyProf;
                                                    iner1 = Convert.ToDouble(campi[11]);
                                                    spessAnima = 0.1 * Convert.ToDouble(campi[19]);
                                                    spessAla = 0.1 * Convert.ToDouble(campi[20]);
                                                    raggio = 0.1 * Convert.ToDouble(campi[21]);
                                                    // Web area over the full height, and the area of two
                                                    // flanges. s1 holds the root radius, s2 and s4 the
                                                    // flange thickness, s3 the web thickness.
                                                    ar2 = alte * spessAnima;
                                                    ar3 = 2.0 * larg * spessAla;
                                                    s1 = raggio;
                                                    s2 = spessAla;
                                                    s3 = spessAnima;
                                                    s4 = spessAla;
                                                    return true;
                                                }
                                            }
                                        }
                                        break;
                                    case 'U':
                                        if (Math.Abs(Jxy) > 1.0)
                                        {
                                            break;
                                        }
                                        // Channel rows use other columns: height in 13, width in
                                        // 14 and Jy in 5.
                                        altProf = 0.1 * Convert.ToDouble(campi[13]);
                                        largProf = 0.1 * Convert.ToDouble(campi[14]);
                                        if (Math.Abs(alte - altProf) / altProf < 0.02 && Math.Abs(large - largProf) / largProf < 0.02)
                                        {
                                            areaProf = Convert.ToDouble(campi[2]);
                                            if (Math.Abs(area - areaProf) / areaProf < 0.05)
                                            {
                                                jxProf = Convert.ToDouble(campi[3]);
                                                jyProf = Convert.ToDouble(campi[5]);
                                                if (Math.Abs(Jx - jxProf) / jxProf < 0.1 && Math.Abs(Jy - jyProf) / jyProf < 0.1)
                                                {
                                                    tipo = "P_" + campi[0] + campi[1];
                                                    larg = largProf;
                                                    alte = altProf;
                                                    this.alte = altProf;
                                                    ar1 = areaProf;
                                                    iner3 = jxProf;
                                                    iner2 = jyProf;
                                                    spessAnima = 0.1 * Convert.ToDouble(campi[15]);
                                                    spessAla = 0.1 * Convert.ToDouble(campi[16]);
                                                    spess3 = 0.1 * Convert.ToDouble(campi[17]);
                                                    raggio = 0.1 * Convert.ToDouble(campi[18]);
                                                    spess4 = 0.1 * Convert.ToDouble(campi[19]);
                                                    ar2 = alte * spessAnima;
                                                    ar3 = 2.0 * larg * spessAla;
                                                    s1 = spessAla;
                                                    s2 = spess3;
                                                    s3 = spessAnima;
                                                    s4 = raggio;
                                                    // Torsion as an open thin-walled section: two
                                                    // flanges and a web, each contributing length·t³/3.
                                                    iner1 = (2.0 * larg * spessAla * spessAla * spessAla + alte * spessAnima * spessAnima * spessAnima) / 3.0;
                                                    return true;
                                                }
                                            }
                                        }
                                        break;
                                    case 'L':
                                        // Angles must show a product of inertia of at least 1, the
                                        // opposite of the symmetric families. Equal-leg rows match
                                        // on one leg length, area and Jx, and store Jx for both
                                        // axes.
                                        if (campi[0][1] == 'U')
                                        {
                                            // angolare a lati uguali
                                            if (Math.Abs(Jxy) < 1.0)
                                            {
                                                break;
                                            }
                                            largProf = 0.1 * Convert.ToDouble(campi[12]);
                                            if (Math.Abs(large - largProf) / largProf < 0.02)
                                            {
                                                areaProf = Convert.ToDouble(campi[2]);
                                                if (Math.Abs(area - areaProf) / areaProf < 0.05)
                                                {
                                                    jxProf = Convert.ToDouble(campi[3]);
                                                    if (Math.Abs(Jx - jxProf) / jxProf < 0.1)
                                                    {
                                                        tipo = "P_" + campi[0] + campi[1];
                                                        larg = largProf;
                                                        alte = largProf;
                                                        this.alte = largProf;
                                                        ar1 = areaProf;
                                                        iner3 = jxProf;
                                                        iner2 = jxProf;
                                                        spessAla = 0.1 * Convert.ToDouble(campi[13]);
                                                        spess3 = 0.1 * Convert.ToDouble(campi[14]);
                                                        raggio = 0.1 * Convert.ToDouble(campi[17]);
                                                        spess4 = 0.1 * Convert.ToDouble(campi[18]);
                                                        // Torsion term alte·t³/3, with t the leg thickness;
                                                        // ar2 and ar3 both get alte·t.
                                                        iner1 = alte * spessAla * spessAla * spessAla / 3.0;
                                                        ar2 = alte * spessAla;
                                                        ar3 = ar2;
                                                        s1 = spessAla;
                                                        s2 = spess3;
                                                        s3 = raggio;
                                                        s4 = spess4;
                                                        return true;
                                                    }
                                                }
                                            }
                                        }
                                        else if (campi[0][1] == 'D')
                                        {
                                            // angolare a lati disuguali
                                            if (Math.Abs(Jxy) < 1.0)
                                            {
                                                break;
                                            }
                                            // Unequal-leg rows accept the two moments in either
                                            // pairing, and measure the 5% tolerance against the
                                            // section's own Jx and Jy rather than the table
                                            // values.
                                            altProf = 0.1 * Convert.ToDouble(campi[12]);
                                            largProf = 0.1 * Convert.ToDouble(campi[13]);
                                            if (Math.Abs(alte - altProf) / altProf < 0.02 && Math.Abs(large - largProf) / largProf < 0.02)
                                            {
                                                areaProf = Convert.ToDouble(campi[2]);
                                                if (Math.Abs(area - areaProf) / areaProf < 0.05)
                                                {
                                                    jxProf = Convert.ToDouble(campi[3]);
                                                    jyProf = Convert.ToDouble(campi[5]);
                                                    if (Math.Abs(Jx - jxProf) / Jx < 0.05 && Math.Abs(Jy - jyProf) / Jy < 0.05 ||
                                                        Math.Abs(Jx - jyProf) / Jx < 0.05 && Math.Abs(Jy - jxProf) / Jy < 0.05)
                                                    {
                                                        tipo = "P_" + campi[0] + campi[1];
                                                        larg = largProf;
                                                        alte = altProf;
                                                        this.alte = altProf;
                                                        ar1 = areaProf;
                                                        iner3 = jxProf;
                                                        iner2 = jyProf;
                                                        spessAla = 0.1 * Convert.ToDouble(campi[14]);
                                                        spess3 = 0.1 * Convert.ToDouble(campi[15]);
                                                        spess2 = 0.1 * Convert.ToDouble(campi[16]);
                                                        raggio = 0.1 * Convert.ToDouble(campi[17]);
                                                        spess4 = 0.1 * Convert.ToDouble(campi[18]);
                                                        ar2 = alte * spessAla;
                                                        ar3 = larg * spessAla;
                                                        s1 = spessAla;
                                                        s2 = spess2;
                                                        s3 = spess3;
                                                        s4 = raggio;
                                                        iner1 = (alte + larg) * spessAla * spessAla * spessAla / 3.0;
                                                        return true;
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    // Tubes match on outer diameter, area and one moment. The
                                    // inner diameter larg − 2t goes into the field alte, iner2
                                    // copies the moment and iner1 is twice it.
                                    case 'T':
                                        // tubo
                                        largProf = 0.1 * Convert.ToDouble(campi[12]);
                                        if (Math.Abs(large - largProf) / largProf < 0.02)
                                        {
                                            areaProf = Convert.ToDouble(campi[2]);
                                            if (Math.Abs(area - areaProf) / areaProf < 0.05)
                                            {
                                                jxProf = Convert.ToDouble(campi[3]);
                                                if (Math.Abs(Jx - jxProf) / jxProf < 0.1)
                                                {
                                                    spessAla = 0.1 * Convert.ToDouble(campi[13]);
                                                    tipo = "P_" + campi[0] + campi[1];
                                                    larg = largProf;
                                                    ar1 = areaProf;
                                                    iner3 = jxProf;
                                                    this.alte = larg - 2.0 * spessAla;
                                                    s1 = 0.0;
                                                    s2 = 0.0;
                                                    s3 = 0.0;
                                                    s4 = 0.0;
                                                    iner2 = iner3;
                                                    iner1 = 2.0 * iner3;
                                                    ar2 = ar1 * 0.9;
                                                    ar3 = ar2;
                                                    return true;
                                                }
                                            }
                                        }
                                        break;
                                    // Families J, K and V are recognised but never matched, like
                                    // any other first letter.
                                    case 'J':
                                        break;
                                    case 'K':
                                        break;
                                    case 'V':
                                        break;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // A conversion or index error in any row ends the whole scan with false rather
                    // than skipping that row.
                    return false;
                }
            }
            return false;
        }
    }
}
