using System;
using System.IO;
using Autodesk.Revit;
using Revit.SDK.Samples.DolwinExport.CS;
using Xunit;

// The plug-in keeps its paths, counters and section outline in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DolwinExport.Tests
{
    static class Fixture
    {
        /// <summary>
        /// A fresh copy of the stand-in program folder.
        /// </summary>
        public static string ProgramFolder()
        {
            string target = Path.Combine(Path.GetTempPath(), "dolwin-" + Guid.NewGuid().ToString("N"));
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DolmenWin");
            foreach (string dir in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(target + dir.Substring(source.Length));
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                File.Copy(file, target + file.Substring(source.Length));
            return target;
        }

        public static ExternalCommandData CommandData(Document doc)
        {
            return new ExternalCommandData { Application = new Application { ActiveDocument = doc } };
        }
    }

    class Tolerance : System.Collections.Generic.IEqualityComparer<double>
    {
        private readonly double eps;

        public Tolerance(double eps)
        {
            this.eps = eps;
        }

        public bool Equals(double a, double b)
        {
            return Math.Abs(a - b) <= eps;
        }

        public int GetHashCode(double a)
        {
            return 0;
        }
    }
}
