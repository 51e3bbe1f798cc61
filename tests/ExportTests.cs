using System;
using System.IO;
using Autodesk.Revit;
using Autodesk.Revit.Collections;
using Autodesk.Revit.Parameters;
using ExampleHost;
using Revit.SDK.Samples.DolwinExport.CS;
using Xunit;

namespace DolwinExport.Tests
{
    public class ExportTests
    {
        [Fact]
        public void ExportWritesTheJobFilesOfTheSampleModel()
        {
            string root = Fixture.ProgramFolder();
            using (DolwinExportForm form = new DolwinExportForm(Fixture.CommandData(SampleModel.Create())))
            {
                form.textDiroot.Text = root;
                form.textLavoro.Text = "esempio";
                Assert.True(form.Esporta());
                string job = Path.Combine(root, "lavori", "esempio");
                string[] nodi = File.ReadAllLines(Path.Combine(job, "nodi"));
                Assert.Equal("6", nodi[0]);
                Assert.Equal("4  500  0  300", nodi[4]);
                string[] aste = File.ReadAllLines(Path.Combine(job, "aste"));
                Assert.Equal("4", aste[0]);
                Assert.Equal("1  1  2  1  1  1  1", aste[1]);
                Assert.Equal("4  1  4  3  2  1  1", aste[4]);
                string[] sezioni = File.ReadAllLines(Path.Combine(job, "sezioni"));
                Assert.Equal(new[] { "3", "1", "R", "1", "50      30     0" }, new[] { sezioni[0], sezioni[1], sezioni[2], sezioni[3], sezioni[4] });
                Assert.StartsWith("1500 ", sezioni[6]);
                Assert.Equal("P_IPE200", sezioni[16]);
                string[] materiali = File.ReadAllLines(Path.Combine(job, "materiali"));
                Assert.Equal(300000.0, Convert.ToDouble(materiali[2].Split(' ')[0]), 3);
                Assert.EndsWith("Calcestruzzo", materiali[3]);
                Assert.Equal(2100000.0, Convert.ToDouble(materiali[5].Split(' ')[0]), 3);
                Assert.Equal(new[] { "1", "1  2  4  5  6  1" }, File.ReadAllLines(Path.Combine(job, "gusci")));
                Assert.Equal(new[] { "1", "1", "1", "20     20     0    " }, File.ReadAllLines(Path.Combine(job, "spessori")));
                Assert.Equal("1  Pilastro 30x50  1  1  S", File.ReadAllLines(Path.Combine(job, "elcost"))[1]);
                Assert.True(File.Exists(Path.Combine(job, "dati_generali")));
                string log = File.ReadAllText(Path.Combine(job, "DolmenExport_log.txt"));
                Assert.StartsWith("ESPORTAZIONE DATI DA REVIT STRUCTURE A DOLMEN WIN", log);
                Assert.Contains("Aste: 4", log);
                Assert.Contains("Sezioni: 3", log);
                Assert.Equal(log, form.textLog.Text);
            }
        }

        [Fact]
        public void ExportAgainIntoTheSameJobAddsNoRecord()
        {
            string root = Fixture.ProgramFolder();
            string[] libraries = { "materiali", "sezioni", "orientamenti", "svincoli", "estremi", "spessori" };
            string[] first = new string[libraries.Length];
            for (int pass = 0; pass < 2; pass++)
                using (DolwinExportForm form = new DolwinExportForm(Fixture.CommandData(SampleModel.Create())))
                {
                    form.textDiroot.Text = root;
                    form.textLavoro.Text = "esempio";
                    Assert.True(form.Esporta());
                    for (int i = 0; i < libraries.Length; i++)
                    {
                        string count = File.ReadAllLines(Path.Combine(root, "lavori", "esempio", libraries[i]))[0];
                        if (pass == 0) first[i] = count;
                        else Assert.Equal(first[i], count);
                    }
                    // numbering starts again from 1
                    Assert.Equal("1  1  2  1  1  1  1", File.ReadAllLines(Path.Combine(root, "lavori", "esempio", "aste"))[1]);
                }
        }

        [Fact]
        public void ExportLogsTheMembersAndFloorsItCannotExport()
        {
            Document doc = new Document();
            Autodesk.Revit.Elements.Material concrete = doc.Add(SampleModel.NewMaterial("Calcestruzzo", 1, 30000, 0.2, 12500, 1e-5, 25000));
            Autodesk.Revit.Symbols.FamilySymbol noSection = doc.Add(new Autodesk.Revit.Symbols.FamilySymbol { Name = "Senza sezione" });
            Autodesk.Revit.Elements.FamilyInstance column = doc.Add(new Autodesk.Revit.Elements.FamilyInstance(noSection,
                Autodesk.Revit.Structural.Enums.StructuralType.Column, SampleModel.Point(0, 0, 0), SampleModel.Point(0, 0, 300)));
            column.AnalyticalModel.Profile = null;
            column.Location = new LocationPoint();
            SampleModel.SetMember(column, concrete, Autodesk.Revit.Structural.Enums.Material.Concrete, -1001538, new int[12]);
            Autodesk.Revit.Symbols.FloorType floorType = doc.Add(new Autodesk.Revit.Symbols.FloorType { Name = "Solaio" });
            floorType.CompoundStructure.Layers.Add(new Autodesk.Revit.Elements.CompoundStructureLayer { Thickness = 0.5, Material = concrete });
            doc.Add(new Autodesk.Revit.Elements.Floor(floorType, SampleModel.Point(0, 0, 0), SampleModel.Point(100, 0, 0),
                SampleModel.Point(150, 50, 0), SampleModel.Point(100, 100, 0), SampleModel.Point(0, 100, 0)));

            string root = Fixture.ProgramFolder();
            using (DolwinExportForm form = new DolwinExportForm(Fixture.CommandData(doc)))
            {
                form.textDiroot.Text = root;
                form.textLavoro.Text = "scarti";
                Assert.True(form.Esporta());
            }
            string job = Path.Combine(root, "lavori", "scarti");
            Assert.Equal(new[] { "0" }, File.ReadAllLines(Path.Combine(job, "aste")));
            Assert.Equal(new[] { "0" }, File.ReadAllLines(Path.Combine(job, "gusci")));
            string log = File.ReadAllText(Path.Combine(job, "DolmenExport_log.txt"));
            Assert.Contains("Senza sezione: non esportato", log);
            Assert.Contains("Solaio: non esportato, solaio con 5 vertici", log);
        }

        [Fact]
        public void CreateJobDirMakesTheFoldersAndCopiesTheTemplateFiles()
        {
            string root = Fixture.ProgramFolder();
            File.WriteAllText(Path.Combine(root, "progra", "NEW_JOB"), "REM modello\\dati_generali\nmodello\\tabelle_carichi\nmodello\\tabelle_comb.*\n");
            DolmenWin.diroot = root;
            DolmenWin.pathlavori = root + "\\lavori";
            Assert.True(DolmenWin.CreateJobDir(DolmenWin.pathlavori + "\\nuovo"));
            string job = Path.Combine(root, "lavori", "nuovo");
            foreach (string sub in new[] { "acciai", "cemarm", "tabelle" })
                Assert.True(Directory.Exists(Path.Combine(job, sub)));
            Assert.True(File.Exists(Path.Combine(job, "tabelle_carichi")));
            Assert.True(File.Exists(Path.Combine(job, "tabelle_combinazioni")));
            Assert.False(File.Exists(Path.Combine(job, "dati_generali")));
        }

        [Fact]
        public void InfoSoloUSBReadsTheLastMenuLine()
        {
            string root = Fixture.ProgramFolder();
            File.WriteAllText(Path.Combine(root, "Impostazioni", "dolmen.ini"), "[MENU]\nMENU.solousb  4\nMENU.lingua  2\nMENU.solousb,\t1\n");
            DolmenWin.diroot = root;
            Assert.True(DolmenWin.InfoSoloUSB());
            Assert.Equal(1, DolmenWin.solousb);
        }

        [Fact]
        public void ParameterReportGivesEachValueAsText()
        {
            Document doc = new Document();
            Autodesk.Revit.Elements.Material steel = doc.Add(new Autodesk.Revit.Elements.Material { Name = "Acciaio S275" });
            ParameterSet set = new ParameterSet
            {
                new Parameter("Altezza", StorageType.Double, 2.5),
                new Parameter("Numero", StorageType.Integer, 3),
                new Parameter("Nota", StorageType.String, "profilo"),
                new Parameter("Materiale", StorageType.Element, steel.Id),
                new Parameter("Altro", StorageType.Element, new ElementId(99))
            };
            Revit.SDK.Samples.DolwinExport.CS.DolwinExport command = new Revit.SDK.Samples.DolwinExport.CS.DolwinExport();
            Assert.Equal("DATI TIPO SEZIONE E ALTRO\nAltezza  :  2.5\nNumero  :  3\nNota  :  profilo\nMateriale  :  Acciaio S275\nAltro  :  boh\n",
                         command.RevitParamsSetToString(doc, set));
            Assert.Equal("DATI TIPO SEZIONE E ALTRO\n non so nulla", command.RevitParamsSetToString(doc, new ParameterSet()));
        }
    }
}
