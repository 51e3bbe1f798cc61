/*
 * Numbers each element from the shared counter numele, starting at 1, and keeps its title cut to
 * 20 characters. The beam subclass adds a start value, an end value and a one-character flag.
 */
using System;

namespace Revit.SDK.Samples.DolwinExport.CS
{
	public class DolEleCont	// classe primaria
	{
		public Int32	idele;
		public String	descri;

		public static Int32 numele = 1;

		public DolEleCont(String	titolo)
		{
			idele	= numele++;
			descri	= titolo;
			if(descri.Length > 20)	descri = descri.Substring(0,20);
		}
	}

	public class DolBeamElco : DolEleCont
    {
        public Int32 inizio;
		public Int32 fine;
		public Char allvert;

		public DolBeamElco(String	titolo, Int32 ini, Int32 fin, Char vert) : base(titolo)
		{
			inizio	= ini;
			fine	= fin;
			allvert	= vert;
		}
	}
}
