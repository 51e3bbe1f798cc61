/*
 * Holds one frame element between two node numbers, with its Revit id, property indices and a
 * number drawn from a counter that every instance shares.
 */
using System;

namespace Revit.SDK.Samples.DolwinExport.CS
{
	public class DolBeam
	{
        public Int32 RevitId = 0;

        public Int32 nomast;		/*  frame_name  */
		public Int32[]	nodo	= new Int32[2];	/*  frame_node[]  */
		public Int32	punsez;		/*  section_name  */
		public Int32	punori;		/*  angle   */
		public Int32	punsvi;		/*  release_name  */
		public Int32	punesr;		/*  ESTRREA_name  */
		
        /// <summary>
        /// Shared counter for nomast. It starts at 1 and advances only when the first constructor
        /// receives a non-negative sez.
        /// </summary>
        public static Int32	numast = 1;

		public DolBeam(
            Int32 revitId,
			Int32	ini,
			Int32	fin,
			Int32	sez,
			Int32	ori,
			Int32	svi,
			Int32	esri
		)
		{
            RevitId = revitId;
            nodo[0] = ini;
			nodo[1] = fin;
            // A negative sez zeroes every property index and gives nomast 0 without using a
            // number; e.g. beams built with sez 4, -1 and 7 get nomast 1, 0 and 2.
            if (sez < 0)
            {
                punsez = 0;
                punori = 0;
                punsvi = 0;
                punesr = 0;
                nomast = 0;
            }
            else
            {
                punsez = sez;
                punori = ori;
                punsvi = svi;
                punesr = esri;
                nomast = numast++;
            }
        }

        public DolBeam(
            Int32 ini,
            Int32 fin
        )
        {
            RevitId = 0;
            nodo[0] = ini;
            nodo[1] = fin;
            punsez = 0;
            punori = 0;
            punsvi = 0;
            punesr = 0;
            nomast = 0;
        }
    }
}
