/*
 * Holds a point as three doubles and gives its straight-line distance to another point. Also holds
 * a node that keeps the given index plus a number from the shared counter numnod, starting at 1.
 */
using System;

namespace Revit.SDK.Samples.DolwinExport.CS
{
	public class DolCoor
	{
		public Double[] coor = new Double[3];
		
		public DolCoor(double X, double Y, double Z)
		{
			coor[0] = X;
			coor[1] = Y;
			coor[2] = Z;
		}
		
		public Double	Distance	(Double	X1,	Double	Y1,	Double	Z1)
		{
			Double	dx	=	coor[0]	-	X1;
			Double	dy	=	coor[1]	-	Y1;
			Double	dz	=	coor[2]	-	Z1;
			return	Math.Sqrt(dx*dx	+	dy*dy	+	dz*dz);
		}
	}

	public class DolNode
	{
		public Int32	nomnod;			// numero del nodo
		public Int32	pcoor;

		public static Int32 numnod = 1;
	
		public DolNode(Int32	lacoor)
			{
			pcoor			=lacoor;
			nomnod			=numnod++;
			}
	
	}


}
