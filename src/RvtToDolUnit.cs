/*
 * Converts Revit values by fixed linear factors. Lengths are rounded to three decimals through
 * decimal, and angles go from radians to degrees, also rounded to three decimals, so pi/2 gives
 * 90.
 */
using System;

namespace Revit.SDK.Samples.DolwinExport.CS
{
    // conversione unit di misura da Revit ad unit di Dolmen

    public class RvtToDolUnit
    {
        private const double ToMetricStress = 3.280839895E-05;
        private const double ToMetricUnitWeight = 1.0762485435724E-06;
        private const double ToMetricLenght = 30.48;
        public static double Stress(double val)
        {
            return (val * ToMetricStress);
        }
        public static double UnitWeight(double val)
        {
            return val * ToMetricUnitWeight;
        }
        public static double Lenght(double val)
        {
            // decimal.Round rounds midpoints to even; a value of 1 gives 30.48.
            decimal roundedVal = decimal.Round((decimal)(val * ToMetricLenght), 3);
            return (double)roundedVal;
        }
        public static double Angle(double val)
        {
            return Math.Round(val * 180 / Math.PI, 3);
        }
    }
}
