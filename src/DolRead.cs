/*
 * Holds the space, comma and tab delimiters used to split card lines.
 */
namespace Revit.SDK.Samples.DolwinExport.CS
{
    public class DolRead
    {
        static public char[] delChars = { ' ', ',', '\t' };

    }

}
