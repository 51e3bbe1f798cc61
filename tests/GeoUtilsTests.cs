using System;
using Revit.SDK.Samples.DolwinExport.CS;
using Xunit;

namespace DolwinExport.Tests
{
    public class GeoUtilsTests
    {
        // a U open at the top: arms 0..10 and 20..30, base 0..10 high
        static readonly double[,] U = { { 0, 0 }, { 30, 0 }, { 30, 30 }, { 20, 30 }, { 20, 10 }, { 10, 10 }, { 10, 30 }, { 0, 30 } };

        [Fact]
        public void SeinteTellsPointsInsideAContour()
        {
            Assert.True(GeoUtils.Seinte(5, 20, U, 8));
            // in the U's gap, and level with two of its vertices
            Assert.False(GeoUtils.Seinte(15, 20, U, 8));
            Assert.True(GeoUtils.Seinte(5, 10, U, 8));
            Assert.False(GeoUtils.Seinte(35, 5, U, 8));

            double[,] shifted = new double[10, 2];
            for (int i = 0; i < 8; i++)
            {
                shifted[i + 2, 0] = U[i, 0];
                shifted[i + 2, 1] = U[i, 1];
            }
            Assert.True(GeoUtils.Seinte(5, 20, shifted, 2, 8));
            Assert.False(GeoUtils.Seinte(15, 20, shifted, 2, 8));
        }

        [Fact]
        public void IntfilAndIntseg()
        {
            double x = 0, y = 0;
            Assert.False(GeoUtils.Intfil(0, 0, 1, 1, 0, 1, 1, 2, ref x, ref y));
            Assert.True(GeoUtils.Intfil(0, 0, 1, 1, 0, 4, 4, 0, ref x, ref y));
            Assert.Equal(new[] { 2.0, 2.0 }, new[] { x, y });
            // the crossing (2,2) lies beyond the first segment
            Assert.False(GeoUtils.Intseg(0, 0, 1, 1, 0, 4, 4, 0, ref x, ref y));
            Assert.True(GeoUtils.Intseg(0, 0, 3, 3, 0, 4, 4, 0, ref x, ref y));
            // the crossing (5,5) lies beyond the second segment
            Assert.False(GeoUtils.Intfil(0, 0, 1, 1, 5, 0, 5, 1, ref x, ref y));
        }

        [Fact]
        public void DistPuntoSegmTellsWhereThePointFalls()
        {
            GeoUtils.dove come = GeoUtils.dove.ERRORE;
            double[] p1 = { 0, 0, 0 }, p2 = { 10, 0, 0 };
            Assert.Equal(3.0, GeoUtils.DistPuntoSegm(new double[] { 5, 3, 0 }, p1, p2, 0.001, ref come), 9);
            Assert.Equal(GeoUtils.dove.DENTRO, come);
            Assert.Equal(3.0, GeoUtils.DistPuntoSegm(new double[] { 15, 3, 0 }, p1, p2, 0.001, ref come), 9);
            Assert.Equal(GeoUtils.dove.FUORI, come);
            GeoUtils.DistPuntoSegm(new double[] { 10.0001, 0, 0 }, p1, p2, 0.001, ref come);
            Assert.Equal(GeoUtils.dove.CONFINE, come);
            Assert.True(GeoUtils.DistPuntoSegm(new double[] { 5, 3, 0 }, p1, p1, 0.001, ref come) < 0);
            Assert.Equal(GeoUtils.dove.ERRORE, come);
        }

        [Fact]
        public void PuntoInLatoAndOrdinaAscissa()
        {
            Assert.True(GeoUtils.PuntoInLato(5, 0, 0, 0, 10, 0));
            Assert.False(GeoUtils.PuntoInLato(0, 0, 0, 0, 10, 0));
            Assert.False(GeoUtils.PuntoInLato(5, 1, 0, 0, 10, 0));
            Assert.False(GeoUtils.PuntoInLato(11, 0, 0, 0, 10, 0));

            double[,] leinte = new double[5, 2];
            leinte[1, 0] = 10;
            int ninte = 2;
            GeoUtils.OrdinaAscissa(ref leinte, ref ninte, 5, 0);
            GeoUtils.OrdinaAscissa(ref leinte, ref ninte, 5, 0);
            GeoUtils.OrdinaAscissa(ref leinte, ref ninte, 12, 0);
            Assert.Equal(4, ninte);
            Assert.Equal(new[] { 0.0, 5.0, 10.0, 12.0 }, new[] { leinte[0, 0], leinte[1, 0], leinte[2, 0], leinte[3, 0] });

            double[,] single = new double[3, 2];
            ninte = 1;
            GeoUtils.OrdinaAscissa(ref single, ref ninte, 10, 0);
            GeoUtils.OrdinaAscissa(ref single, ref ninte, 10, 0);
            Assert.Equal(2, ninte);
            Assert.Equal(10.0, single[1, 0]);
        }

        [Fact]
        public void PlaneFrameMapsLocalAndGlobalPoints()
        {
            double[][] punti = { new double[] { 1, 1, 2 }, new double[] { 1, 3, 2 }, new double[] { 4, 1, 2 } };
            double[][] matrice = { new double[3], new double[3], new double[3] };
            GeoUtils.MatPianoPer3Punti(punti, 3, matrice);
            // the points turn clockwise seen from above: the normal is flipped upward
            Assert.Equal(new[] { 0.0, 0.0, 1.0 }, matrice[2]);
            double[] globale = new double[3];
            GeoUtils.PiaGlob(matrice, punti[0], new double[] { 2, 3 }, globale);
            Assert.Equal(new[] { -2.0, 3.0, 2.0 }, globale, new Tolerance(1e-12));
            double xl = 0, yl = 0;
            GeoUtils.RifPia(matrice, punti[0], globale[0], globale[1], globale[2], ref xl, ref yl);
            Assert.Equal(new[] { 2.0, 3.0 }, new[] { xl, yl }, new Tolerance(1e-12));
        }

        [Fact]
        public void CollinearAndCoplanarPoints()
        {
            double[][] punti = { new double[] { 0, 0, 0 }, new double[] { 1, 1, 0 }, new double[] { 5, 5, 0 }, new double[] { 5, 6, 0 } };
            Assert.False(GeoUtils.Puncollin(1, punti));
            Assert.True(GeoUtils.Puncollin(2, punti));
            Assert.True(GeoUtils.Puncollin(3, punti));
            Assert.False(GeoUtils.Puncollin(4, punti));
            double[] o = { 0, 0, 0 }, x = { 1, 0, 0 }, y = { 0, 1, 0 };
            Assert.True(GeoUtils.Inpian(o, x, y, new double[] { 5, 5, 0.005 }));
            Assert.False(GeoUtils.Inpian(o, x, y, new double[] { 5, 5, 0.5 }));
        }

        [Fact]
        public void Angles()
        {
            Assert.Equal(Math.PI, GeoUtils.Angolo(0, 0, -1, 0), 12);
            Assert.Equal(-Math.PI / 2, GeoUtils.Angolo(0, 0, 0, -2), 12);
            Assert.Equal(Math.PI / 4, GeoUtils.Angolo(1, 1, 3, 3), 12);
            Assert.Equal(Math.PI / 2, GeoUtils.Angolo(0, 0, 1, 0, 5, 5, 5, 9), 12);
            Assert.Equal(Math.PI, GeoUtils.Angolo(0, 0, 1, 1, 0, 0, -2, -2), 6);
        }

        [Fact]
        public void UnitConversions()
        {
            Assert.Equal(30.48, RvtToDolUnit.Lenght(1.0));
            Assert.Equal(10.16, RvtToDolUnit.Lenght(1.0 / 3.0));
            Assert.Equal(90.0, RvtToDolUnit.Angle(Math.PI / 2));
            Assert.Equal(57.296, RvtToDolUnit.Angle(1.0));
            // 1 daN/cm2 and 1 daN/cm3 in the host's internal units
            Assert.Equal(1.0, RvtToDolUnit.Stress(1.0e5 * 0.3048), 6);
            Assert.Equal(1.0, RvtToDolUnit.UnitWeight(1.0e7 * 0.3048 * 0.3048), 3);
        }
    }
}
