/*
 * Turns the active model's columns, beams, braces and floors into job files, run by the dialog's
 * export button. Esporta stores the dialog's folder and job name in DolmenWin's static path
 * fields, loads six property libraries from the job folder, then walks every element of the
 * document. Members and floors get their end or corner nodes from Nodo, which reuses a node for
 * any point within tolerance of an earlier one, so elements that meet share nodes. The four lists
 * are then written as count-prefixed files, and the log file is shown in the dialog.
 */
#region Namespace Declaration

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.Elements;
using Autodesk.Revit.Geometry;
using Autodesk.Revit.Structural;
using Autodesk.Revit.Structural.Enums;

#endregion

namespace Revit.SDK.Samples.DolwinExport.CS
{
    /// <summary>
    /// Dialog of the export: the program folder, the job name, and the log of the last export.
    /// The export turns the active model's columns, beams, braces and floors into the job's files.
    /// </summary>
    public class DolwinExportForm : Form
    {
        /// <summary>
        /// Records each property library can hold.
        /// </summary>
        private const int MAXSCHEDE = 1000;

        /// <summary>
        /// Kept from the constructor; each export reads the active document from it afresh.
        /// </summary>
        private Autodesk.Revit.ExternalCommandData m_commandData;

        public TextBox textDiroot;
        public TextBox textLavoro;
        public TextBox textLog;
        private Button buttonEsporta;
        private Button buttonChiudi;

        // coordinate e nodi: il nodo i-esimo sta sulla coordinata i-esima
        private List<DolCoor> coordinate;
        /// <summary>
        /// Nodo finds a match at coordinate[i] and answers with nodi[i], so these two lists must
        /// only ever grow together.
        /// </summary>
        private List<DolNode> nodi;

        public DolwinExportForm(Autodesk.Revit.ExternalCommandData commandData)
        {
            m_commandData = commandData;

            Text = "Esportazione a Dolmen Win";
            ClientSize = new Size(560, 420);
            Label labelDiroot = new Label { Text = "Cartella del programma", Location = new Point(10, 14), AutoSize = true };
            textDiroot = new TextBox { Location = new Point(160, 10), Width = 390, Text = DolmenWin.diroot };
            Label labelLavoro = new Label { Text = "Nome del lavoro", Location = new Point(10, 44), AutoSize = true };
            textLavoro = new TextBox { Location = new Point(160, 40), Width = 390, Text = DolmenWin.lavoro };
            buttonEsporta = new Button { Text = "Esporta", Location = new Point(370, 72), Width = 85 };
            buttonChiudi = new Button { Text = "Chiudi", Location = new Point(465, 72), Width = 85 };
            textLog = new TextBox
            {
                Location = new Point(10, 105),
                Size = new Size(540, 305),
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Both
            };
            // The returned bool is ignored here; when Esporta stops early, the log box keeps its
            // previous text.
            buttonEsporta.Click += delegate { Esporta(); };
            buttonChiudi.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { labelDiroot, textDiroot, labelLavoro, textLavoro, buttonEsporta, buttonChiudi, textLog });
        }

        /// <summary>
        /// Exports the active model into the job folder named in the dialog; returns false when
        /// the program settings or the job folder can't be had.
        /// </summary>
        public bool Esporta()
        {
            // These static paths are read later by Libreria, ScriviFile and the local section
            // archive. For example, folder C:\Dol and job Test give C:\Dol\lavori\Test and
            // C:\Dol\progra\profili.
            DolmenWin.diroot = textDiroot.Text.Trim();
            DolmenWin.pathlavori = DolmenWin.diroot + "\\lavori";
            DolmenWin.lavoro = textLavoro.Text.Trim();
            DolmenWin.pathlav = DolmenWin.pathlavori + "\\" + DolmenWin.lavoro;
            DolmenWin.pathprof = DolmenWin.diroot + "\\progra\\profili";

            // Both early returns happen before this method initialises the log or writes any job
            // file.
            if (!DolmenWin.InfoSoloUSB()) return false;
            if (!Directory.Exists(DolmenWin.pathlav) && !DolmenWin.CreateJobDir(DolmenWin.pathlav)) return false;

            // ogni esportazione numera da 1
            DolNode.numnod = 1;
            DolBeam.numast = 1;
            DolShell.numgus = 1;
            DolEleCont.numele = 1;
            // New lists per export, so Nodo never merges a point with one from an earlier export.
            coordinate = new List<DolCoor>();
            nodi = new List<DolNode>();
            List<DolBeam> aste = new List<DolBeam>();
            List<DolShell> gusci = new List<DolShell>();
            List<DolBeamElco> elcost = new List<DolBeamElco>();

            // The log is named and initialised before the first Scrivi, because Scrivi appends to
            // it.
            RvtLog.Name(DolmenWin.pathlav);
            RvtLog.Initialize();
            Scrivi("Lavoro: " + DolmenWin.pathlav);

            // Append's result is used as a zero-based index: the aste and gusci lines add 1 to it,
            // so a missing record (-1) is written as 0.
            DolwinPropLibrary libmat = Libreria("materiali", delegate(int i) { return new DolwinMaterial(i); });
            DolwinPropLibrary libsez = Libreria("sezioni", delegate(int i) { return new DolwinSezio(i); });
            DolwinPropLibrary libori = Libreria("orientamenti", delegate(int i) { return new DolwinOrient(i); });
            DolwinPropLibrary libsvi = Libreria("svincoli", delegate(int i) { return new DolwinRelease(i); });
            DolwinPropLibrary libesr = Libreria("estremi", delegate(int i) { return new DolwinEstreRig(i); });
            DolwinPropLibrary libspe = Libreria("spessori", delegate(int i) { return new DolwinSpesso(i); });

            Autodesk.Revit.Application app = m_commandData.Application;
            Document doc = app.ActiveDocument;

            // Each element is tested both as a framing member and as a floor; the continue in the
            // floor branch just moves on to the next element.
            foreach (Autodesk.Revit.Element elemento in doc.Elements)
            {
                FamilyInstance asta = elemento as FamilyInstance;
                if (asta != null && (asta.StructuralType == StructuralType.Column ||
                                     asta.StructuralType == StructuralType.Beam ||
                                     asta.StructuralType == StructuralType.Brace))
                {
                    AnalyticalModelFrame frame = asta.AnalyticalModel;
                    XYZArray tratto = frame.Curve.Tessellate();
                    // Only the first and last tessellated points become nodes, so a curved member
                    // is exported as its chord.
                    int nodo1 = Nodo(tratto[0]);
                    int nodo2 = Nodo(tratto[tratto.Size - 1]);

                    DolwinMaterial mat = new DolwinMaterial(0);
                    // imat is -1 when no material is read, and is passed on to the section.
                    int imat = DolwinMaterial.FromRevit(app, asta, ref mat) ? libmat.Append(mat) : -1;

                    DolwinSezio sezio = new DolwinSezio(0);
                    double angolo = 0.0;
                    int isez = -1;
                    // FromRevit fills angolo, which the orientation uses below, so the section
                    // must be read first; isez stays -1 when it is not recognised.
                    if (DolwinSezio.FromRevit(asta, asta.get_Geometry(new Options()), frame, imat, ref sezio, ref angolo, DolmenWin.pathprof))
                    {
                        // sezione generica: archivio delle sezioni utente del lavoro
                        if (sezio.tipo.StartsWith("U_"))
                        {
                            if (!sezio.InLocalArchive(DolmenWin.pathlav)) sezio.SaveLocal(DolmenWin.pathlav);
                            Scrivi(new DolwinExport().RevitParamsSetToString(doc, asta.Symbol.Parameters));
                        }
                        isez = libsez.Append(sezio);
                    }

                    DolwinOrient ori = new DolwinOrient(0);
                    DolwinOrient.FromRevit(asta, angolo, ref ori);
                    int iori = libori.Append(ori);

                    DolwinRelease svi = new DolwinRelease(0);
                    DolwinRelease.FromRevit(asta, ref svi);
                    // il primo nodo di un pilastro e' quello in basso
                    if (asta.StructuralType == StructuralType.Column && tratto[tratto.Size - 1].Z < tratto[0].Z)
                    {
                        // A column drawn top-down, say from z=3 to z=0, gets its bottom node as
                        // nodo1; inverting the releases keeps each flag with its own end.
                        int scambio = nodo1;
                        nodo1 = nodo2;
                        nodo2 = scambio;
                        svi.Invert();
                    }
                    // Appended after the possible swap, so the library holds the inverted
                    // releases.
                    int isvi = libsvi.Append(svi);

                    DolwinEstreRig estre = new DolwinEstreRig(0);
                    int iesr = DolwinEstreRig.FromRevit(asta.StructuralType, frame, tratto, ref estre) ? libesr.Append(estre) : -1;

                    DolBeam beam = new DolBeam(asta.Id.Value, nodo1, nodo2, isez, iori, isvi, iesr);
                    if (beam.nomast > 0)
                    {
                        aste.Add(beam);
                        // The entry runs from the beam to itself; the flag is 'S' for columns and
                        // 'N' for beams and braces.
                        elcost.Add(new DolBeamElco(asta.Name, beam.nomast, beam.nomast, asta.StructuralType == StructuralType.Column ? 'S' : 'N'));
                        Scrivi("Elemento " + asta.Id.Value + " " + asta.Name + ": asta " + beam.nomast);
                    }
                    else
                        Scrivi("Elemento " + asta.Id.Value + " " + asta.Name + ": non esportato, sezione non riconosciuta");
                }

                Floor solaio = elemento as Floor;
                if (solaio != null)
                {
                    int nvertici = solaio.AnalyticalModel.Curves.Count;
                    int nstrati = solaio.FloorType.CompoundStructure.Layers.Count;
                    // Floors with fewer than three or more than four edge curves, or with no
                    // layers, are logged and skipped.
                    if (nvertici < 3 || nvertici > 4 || nstrati == 0)
                    {
                        Scrivi("Elemento " + solaio.Id.Value + " " + solaio.Name + ": non esportato, solaio con " + nvertici + " vertici e " + nstrati + " strati");
                        continue;
                    }
                    // Only the first layer supplies the material and thickness.
                    CompoundStructureLayer strato = solaio.FloorType.CompoundStructure.Layers[0];
                    DolwinMaterial mat = new DolwinMaterial(0);
                    int imat = DolwinMaterial.FromRevit(strato.Material, ref mat) ? libmat.Append(mat) : -1;
                    DolwinSpesso spesso = new DolwinSpesso(0);
                    DolwinSpesso.FromRevit(strato, imat, ref spesso);
                    int ispe = libspe.Append(spesso);

                    List<int> vertici = new List<int>();
                    foreach (Curve lato in solaio.AnalyticalModel.Curves)
                        vertici.Add(Nodo(lato.Tessellate()[0]));
                    // For a triangle, the last vertex is vertici[2], so the fourth node repeats
                    // the third: vertices 5, 6, 7 give 5, 6, 7, 7.
                    DolShell guscio = new DolShell(vertici[0], vertici[1], vertici[2], vertici[vertici.Count - 1], ispe);
                    gusci.Add(guscio);
                    Scrivi("Elemento " + solaio.Id.Value + " " + solaio.Name + ": guscio " + guscio.nomgus);
                }
            }

            ScriviFile("nodi", nodi, delegate(DolNode n)
            {
                // pcoor indexes into coordinate, the list Nodo filled alongside nodi.
                double[] c = coordinate[n.pcoor].coor;
                return String.Format("{0:d}  {1:g}  {2:g}  {3:g}", n.nomnod, c[0], c[1], c[2]);
            });
            ScriviFile("aste", aste, delegate(DolBeam a)
            {
                return String.Format("{0:d}  {1:d}  {2:d}  {3:d}  {4:d}  {5:d}  {6:d}", a.nomast, a.nodo[0], a.nodo[1], a.punsez + 1, a.punori + 1, a.punsvi + 1, a.punesr + 1);
            });
            ScriviFile("gusci", gusci, delegate(DolShell g)
            {
                return String.Format("{0:d}  {1:d}  {2:d}  {3:d}  {4:d}  {5:d}", g.nomgus, g.nodo[0], g.nodo[1], g.nodo[2], g.nodo[3], g.punspe + 1);
            });
            ScriviFile("elcost", elcost, delegate(DolBeamElco e)
            {
                // descri is written unformatted and allvert as its character.
                return String.Format("{0:d}  {1}  {2:d}  {3:d}  {4}", e.idele, e.descri, e.inizio, e.fine, e.allvert);
            });

            Scrivi(Environment.NewLine + "Nodi: " + nodi.Count + Environment.NewLine +
                   "Aste: " + aste.Count + Environment.NewLine +
                   "Gusci: " + gusci.Count + Environment.NewLine +
                   "Materiali: " + libmat.numsche + Environment.NewLine +
                   "Sezioni: " + libsez.numsche + Environment.NewLine +
                   "Orientamenti: " + libori.numsche + Environment.NewLine +
                   "Svincoli: " + libsvi.numsche + Environment.NewLine +
                   "Estremi rigidi: " + libesr.numsche + Environment.NewLine +
                   "Spessori: " + libspe.numsche);

            // The box shows the log file as read back from disk, after the summary has been
            // appended.
            textLog.Text = File.ReadAllText(RvtLog.File_Name);
            return true;
        }

        /// <summary>
        /// The node on a model point: an existing one within 1 cm, else a new one.
        /// </summary>
        private int Nodo(XYZ punto)
        {
            // Points are converted before comparing, so the tolerance of 1.0 is in RvtToDolUnit's
            // units. The scan is linear and the first match within tolerance wins, so n points
            // cost about n²/2 comparisons.
            double x = RvtToDolUnit.Lenght(punto.X);
            double y = RvtToDolUnit.Lenght(punto.Y);
            double z = RvtToDolUnit.Lenght(punto.Z);
            for (int i = 0; i < coordinate.Count; i++)
                if (coordinate[i].Distance(x, y, z) < 1.0) return nodi[i].nomnod;
            coordinate.Add(new DolCoor(x, y, z));
            // The new node stores the index of its coordinate, which is the last one just added.
            nodi.Add(new DolNode(coordinate.Count - 1));
            return nodi[nodi.Count - 1].nomnod;
        }

        /// <summary>
        /// A library of the job, with the records it already holds.
        /// </summary>
        private static DolwinPropLibrary Libreria(string nome, Func<int, DolwinSchedaProp> nuovaScheda)
        {
            // Every slot is filled beforehand with a fresh record, numbered 1 to MAXSCHEDE, before
            // the file is read.
            DolwinSchedaProp[] schede = new DolwinSchedaProp[MAXSCHEDE];
            for (int i = 0; i < MAXSCHEDE; i++) schede[i] = nuovaScheda(i + 1);
            string nomefile = DolmenWin.pathlav + "\\" + nome;
            DolwinPropLibrary libreria = new DolwinPropLibrary(nomefile, schede, MAXSCHEDE);
            // A failed read is logged only when the file exists, so a job with no library file yet
            // produces no message.
            if (!libreria.ReadFromFile() && File.Exists(nomefile)) Scrivi("Libreria non letta: " + nomefile);
            return libreria;
        }

        private static void Scrivi(string testo)
        {
            // The text goes through RvtLog's shared static field, so the log must be named and
            // initialised before the first call.
            RvtLog.logstring = testo + Environment.NewLine;
            RvtLog.Append();
        }

        /// <summary>
        /// Writes a job file: the count, then one line per item.
        /// </summary>
        private static void ScriviFile<T>(string nome, List<T> voci, Func<T, string> riga)
        {
            // The file is overwritten, and using closes it even if riga throws. Two nodes, for
            // example, give a line "2" followed by two node lines.
            using (StreamWriter file = new StreamWriter(DolmenWin.pathlav + "\\" + nome))
            {
                file.WriteLine(voci.Count);
                foreach (T voce in voci)
                    file.WriteLine(riga(voce));
            }
        }
    }
}
