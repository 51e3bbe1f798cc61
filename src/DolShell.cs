/*
 * Holds a four-node shell element with a thickness index, numbered from the shared counter numgus
 * so each new shell takes the next value from 1.
 */
using System;

namespace Revit.SDK.Samples.DolwinExport.CS
{
	public class DolShell
	{
		public Int32	nomgus;		
		public Int32[]	nodo;		
		public Int32		punspe;


        public static Int32 numgus = 1;

        public DolShell( Int32 nod1, Int32 nod2, Int32 nod3, Int32 nod4, Int32 spe )
		{
            nodo		=new Int32[4];
            nodo[0]=nod1;
            nodo[1]=nod2;
            nodo[2]=nod3;
            nodo[3]=nod4;
            punspe	= spe;
			nomgus	= numgus++;
		}
	
	}

}
