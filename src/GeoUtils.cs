/*
 * Static geometry helpers for points held as double arrays (three coordinates in space, two in
 * plan) and for plan coordinates passed as separate values. MatPianoPer3Punti builds an
 * orthonormal frame from three points, which PiaGlob and RifPia use to move points between plane
 * and global coordinates. Seinte decides whether a plan point lies inside a polygon by casting a
 * horizontal ray and counting crossings found by Intfil, which compares direction angles from
 * Angolo. Intseg narrows Intfil to both segments, and OrdinaAscissa keeps points sorted by their
 * Ascissa projection. The only shared state is tollung, read by PuntoInLato.
 */
using System;

namespace Revit.SDK.Samples.DolwinExport.CS 
{
    public class GeoUtils
    {
        /// <summary>
        /// Result codes set by DistPuntoSegm: ERRORE for a zero-length segment, CONFINE when the
        /// point is within the tolerance of an endpoint, DENTRO when its foot falls between the
        /// endpoints, and FUORI otherwise.
        /// </summary>
        public enum dove { ERRORE, DENTRO, CONFINE, FUORI };

        /// <summary>
        /// Public and static, so changing it affects every later PuntoInLato call.
        /// </summary>
        static public double tollung = 0.001;

        /// <summary>
        /// Length of the vector formed by the first three entries.
        /// </summary>
        static public double Modulo(double[] vettore)
        {
            return (Math.Sqrt(vettore[0] * vettore[0] + vettore[1] * vettore[1] + vettore[2] * vettore[2]));
        }

        /// <summary>
        /// Each of vx1, vy1 and vz1 is a component of the cross product of the two edges from
        /// punto1, written out as a determinant, so half the magnitude is the triangle area. For
        /// (0,0,0), (1,0,0), (0,1,0), vx1 is 1, the others are 0, and the area is 0.5.
        /// </summary>
        static public double Areatri(double[] punto1, double[] punto2, double[] punto3)
        {
            double vx1, vy1, vz1;
            vx1 = punto1[0] * punto2[1] + punto1[1] * punto3[0] + punto2[0] * punto3[1] - punto3[0] * punto2[1] - punto3[1] * punto1[0] - punto2[0] * punto1[1];
            vy1 = punto1[1] * punto2[2] + punto1[2] * punto3[1] + punto2[1] * punto3[2] - punto3[1] * punto2[2] - punto3[2] * punto1[1] - punto2[1] * punto1[2];
            vz1 = punto1[2] * punto2[0] + punto1[0] * punto3[2] + punto2[2] * punto3[0] - punto3[2] * punto2[0] - punto3[0] * punto1[2] - punto2[2] * punto1[0];
            return (Math.Sqrt(vx1 * vx1 + vy1 * vy1 + vz1 * vz1) * 0.5);
        }

        /// <summary>
        /// Zero or one point is not collinear, and two always are. Otherwise every further point
        /// must form a triangle with the first two whose area is below 0.05. Being an absolute
        /// area, this allows a larger sideways offset when the first two points are close together.
        /// </summary>
        static public bool Puncollin(int numpun, double[][] vetpun)
        {
            if (numpun == 0 || numpun == 1)
                return (false);
            if (numpun == 2)
                return (true);
            int i;
            int ncol = 2;
            for (i = 2; i < numpun; i++)
                if (Areatri(vetpun[0], vetpun[1], vetpun[i]) < 0.05)
                    ncol++;
            if (ncol == numpun)
                return (true);
            return (false);
        }

        /// <summary>
        /// Fills the rows of a pre-allocated 3x3 matrice. Row 0 is the unit vector from point 0 to
        /// point 1, row 2 is the unit normal turned so its z is not negative, and row 1 is row 2
        /// crossed with row 0, completing a right-handed frame. For (0,0,0), (2,0,0), (0,3,0) the
        /// rows are (1,0,0), (0,1,0), (0,0,1). Coincident or collinear points give a zero modulus
        /// and NaN entries.
        /// </summary>
        static public void MatPianoPer3Punti(double[][] punti, int npunti, double[][] matrice)
        {
            int k;
            double modulo;
            double[] dir = new double[3];
            double[] appcos = new double[3];

            for (k = 0; k < 3; k++)
                dir[k] = punti[1][k] - punti[0][k];
            modulo = Modulo(dir);
            for(k=0;k<3;k++)
                dir[k] /= modulo;

            for (k = 0; k < 3; k++)
                matrice[0][k]=dir[k];

            for (k = 0; k < 3; k++)
                dir[k] = punti[2][k] - punti[0][k];

            appcos[0] = matrice[0][1] * dir[2] - matrice[0][2] * dir[1];
            appcos[1] = -matrice[0][0] * dir[2] + matrice[0][2] * dir[0];
            appcos[2] = matrice[0][0] * dir[1] - matrice[0][1] * dir[0];

            modulo = Modulo(appcos);

            for (k = 0; k < 3; k++)
                appcos[k] /= modulo;

            // The flip makes the normal point upwards whichever side of the first edge point 2
            // lies on; row 1 is derived afterwards, so it follows the flip.
            if (appcos[2] < 0)
            {
                for (k = 0; k < 3; k++)
                    matrice[2][k] = -appcos[k];
            }
            else
            {
                for (k = 0; k < 3; k++)
                    matrice[2][k] = appcos[k];
            }

            matrice[1][0] = matrice[2][1] * matrice[0][2] - matrice[2][2] * matrice[0][1];
            matrice[1][1] = -matrice[2][0] * matrice[0][2] + matrice[2][2] * matrice[0][0];
            matrice[1][2] = matrice[2][0] * matrice[0][1] - matrice[2][1] * matrice[0][0];
        }

        /// <summary>
        /// True when puntop lies within 0.01 of the plane through the three vertices, measured
        /// along the unit normal. If the vertices are collinear, Normalizza leaves the zero normal
        /// unchanged, the product is 0 and the result is true.
        /// </summary>
        static public bool Inpian(double[] vert_1, double[] vert_2, double[] vert_3, double[] puntop)
        {
            int k;
            double[][] appvet = new double[3][];
            double prodsca;
            double[] normale = new double[3];


            for (k = 0; k < 3; k++)
                appvet[k] = new double[3];
            for (k = 0; k < 3; k++)
            {
                appvet[0][k] = puntop[k] - vert_1[k];
                appvet[1][k] = vert_2[k] - vert_1[k];
                appvet[2][k] = vert_3[k] - vert_1[k];
            }
            ProdVett(appvet[1], appvet[2], normale);
            Normalizza(normale);
            prodsca = appvet[0][0] * normale[0] + appvet[0][1] * normale[1] + appvet[0][2] * normale[2];
            prodsca = Math.Abs(prodsca);
            if (prodsca <= 0.01)
                return (true);
            return (false);
        }

        /// <summary>
        /// Copies only the first two coordinates from punto2 into punto1.
        /// </summary>
        static public void CopiaPunto(double[] punto1, double[] punto2)
        {
            int i;
            for (i = 0; i < 2; i++)
                punto1[i] = punto2[i];
            return;
        }

        /// <summary>
        /// Swaps only the first two coordinates.
        /// </summary>
        static public void ScambiaPunto(double[] punto1, double[] punto2)
        {
            double[] appoggio = new double[2];
            for (int i = 0; i < 2; i++)
            {
                appoggio[i] = punto1[i];
                punto1[i] = punto2[i];
                punto2[i] = appoggio[i];
            }
        }

        /// <summary>
        /// Plan distance; gives the same value as the four-argument Distanza.
        /// </summary>
        static public double Distpian(double P1x, double P1y, double P2x, double P2y)
        {
            double dx, dy;
            dx = P2x - P1x;
            dy = P2y - P1y;
            return (Math.Sqrt(dx * dx + dy * dy));
        }

        static public double Distanza(double P1x, double P1y, double P2x, double P2y)
        {
            double dx = P2x - P1x;
            double dy = P2y - P1y;

            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Distance in space over the first three coordinates.
        /// </summary>
        static public double Distanza(double[] P1, double[] P2)
        {
            double appdist;
            double dist2 = 0.0;

            for (int ic = 0; ic < 3; ic++)
            {
                appdist = P2[ic] - P1[ic];
                dist2 = dist2 + appdist * appdist;
            }
            return Math.Sqrt(dist2);
        }

        /// <summary>
        /// Returns the distance from Punto to the infinite line through the segment, and sets come
        /// from the signs of its projections measured from the two endpoints. For segment
        /// (0,0,0)-(10,0,0) and point (4,3,0), the distance is 3 and the projections 4 and -6 have
        /// opposite signs, so come is DENTRO. For (12,3,0) the distance is still 3, but come is
        /// FUORI.
        /// </summary>
        static public double DistPuntoSegm(double[] Punto, double[] P1s, double[] P2s, double toll, ref dove come)
        {
            int k;
            double nordir, modu_p1, modu_p2, modulo;
            double[] dirsegm = new double[3];
            double[] prove = new double[3];
            double[] appcos = new double[3];
            double[] vettore = new double[3];
            double[] fuorifil = new double[3];

            for (k = 0; k < 3; k++)
            {
                dirsegm[k] = P2s[k] - P1s[k];
                vettore[k] = Punto[k] - P1s[k];
                fuorifil[k] = Punto[k] - P2s[k];
            }
            nordir = Modulo(dirsegm);
            // A zero-length segment has no direction; the small negative return marks the ERRORE
            // case.
            if (nordir < 0.0000001)
            {
                come = dove.ERRORE;
                return (-0.00000001);
            }

            for (k = 0; k < 3; k++)
                dirsegm[k] = dirsegm[k] / nordir;

            modu_p1 = Modulo(vettore);
            modu_p2 = Modulo(fuorifil);

            // Near an endpoint, the small positive value is returned with CONFINE before any
            // perpendicular is measured.
            if (modu_p1 < toll || modu_p2 < toll)
            {
                come = dove.CONFINE;
                return (0.00000001);
            }

            // The cross product with the unit direction gives the same perpendicular distance from
            // either endpoint; the farther endpoint is used.
            if (modu_p1 > modu_p2)
                ProdVett(vettore, dirsegm, prove);
            else
                ProdVett(fuorifil, dirsegm, prove);

            modulo = Modulo(prove);
            modu_p1 = vettore[0] * dirsegm[0] + vettore[1] * dirsegm[1] + vettore[2] * dirsegm[2];
            modu_p2 = fuorifil[0] * dirsegm[0] + fuorifil[1] * dirsegm[1] + fuorifil[2] * dirsegm[2];
            if (modu_p1 * modu_p2 < 0.0)
                come = dove.DENTRO;
            else
                come = dove.FUORI;
            return (modulo);
        }

        /// <summary>
        /// Looks only at the first numele entries.
        /// </summary>
        static public bool InElenco(int item, int numele, int[] vettore)
        {
            for (int i = 0; i < numele; i++)
                if (vettore[i] == item)
                    return (true);
            return (false);
        }

        /// <summary>
        /// Vris must be a separate array: its first entry is written before V1 and V2 are read for
        /// the others.
        /// </summary>
        static public void ProdVett(double[] V1, double[] V2, double[] Vris)
        {
            Vris[0] = V1[1] * V2[2] - V1[2] * V2[1];
            Vris[1] = -V1[0] * V2[2] + V1[2] * V2[0];
            Vris[2] = V1[0] * V2[1] - V1[1] * V2[0];
        }

        /// <summary>
        /// Scales Vris to unit length in place and returns its former length. When the squared
        /// length is below 1e-8, the vector is left as it is and -1 is returned.
        /// </summary>
        static public double Normalizza(double[] Vris)
        {
            int k;
            double modulo = 0.0;
            for (k = 0; k < 3; k++)
                modulo += Vris[k] * Vris[k];
            modulo = Math.Abs(modulo);
            if (modulo < 1.0E-8)
                return (-1.0);

            modulo = Math.Sqrt(modulo);
            for (k = 0; k < 3; k++)
                Vris[k] /= modulo;

            return (modulo);
        }

        /// <summary>
        /// Maps plane coordinates ploc[0] and ploc[1] into space using rows 0 and 1 of a frame from
        /// MatPianoPer3Punti plus the plane origin; ploc[2] is not used.
        /// </summary>
        static public void PiaGlob(double[][] matrice, double[] orig, double[] ploc, double[] pglo)
        {
            int i;
            for (i = 0; i < 3; i++)
                pglo[i] = matrice[0][i] * ploc[0] + matrice[1][i] * ploc[1] + orig[i];
        }

        /// <summary>
        /// Reverse of PiaGlob: projects the offset from the origin onto rows 0 and 1 and drops the
        /// normal part, so RifPia followed by PiaGlob gives the point's projection onto the plane.
        /// </summary>
        static public void RifPia(double[][] matrice, double[] origi, double xg, double yg, double zg, ref double xl, ref double yl)
        {
            xl = matrice[0][0] * (xg - origi[0]) + matrice[0][1] * (yg - origi[1]) + matrice[0][2] * (zg - origi[2]);
            yl = matrice[1][0] * (xg - origi[0]) + matrice[1][1] * (yg - origi[1]) + matrice[1][2] * (zg - origi[2]);
        }

        /// <summary>
        /// Direction angle of the line from point 1 to point 2, from -pi/2 to 3pi/2. For a leftward
        /// direction pi is added to the arctangent, so (0,0) to (-1,-1) gives 5pi/4. Nearly
        /// vertical directions give plus or minus pi/2, and a zero-length pair gives -pi/2.
        /// </summary>
        static public double Angolo(double coorx1, double coory1, double coorx2, double coory2)
        {
            double Delx, Dely, Ang;
            Delx = coorx2 - coorx1;
            Dely = coory2 - coory1;
            if (Math.Abs(Delx) <= 1E-8)
            {
                if (Dely > 0)
                    Ang = Math.PI / 2;
                else
                    Ang = -Math.PI / 2;
            }
            else
            {
                if (Delx > 0)
                    Ang = Math.Atan(Dely / Delx);
                else
                    Ang = Math.Atan(Dely / Delx) + Math.PI;
            }
            return Ang;
        }

        /// <summary>
        /// Unsigned angle between two plan directions, from 0 to pi. The cosine is clamped because
        /// rounding can push it just past 1 or -1, where Acos returns NaN. A zero-length direction
        /// divides by zero and gives NaN.
        /// </summary>
        static public double Angolo(double r1x1, double r1y1,
                                    double r1x2, double r1y2,
                                    double r2x1, double r2y1,
                                    double r2x2, double r2y2)
        {
            double mod1, mod2, cosang, angolo;
            double[] r1 = new double[2];
            double[] r2 = new double[2];
            r1[0] = r1x2 - r1x1;
            r1[1] = r1y2 - r1y1;
            r2[0] = r2x2 - r2x1;
            r2[1] = r2y2 - r2y1;
            mod1 = Math.Sqrt(r1[0] * r1[0] + r1[1] * r1[1]);
            mod2 = Math.Sqrt(r2[0] * r2[0] + r2[1] * r2[1]);
            cosang = (r1[0] * r2[0] + r1[1] * r2[1]) / (mod1 * mod2);
            if (cosang > 1)
                cosang = 1;
            if (cosang < -1)
                cosang = -1;
            angolo = Math.Acos(cosang);
            return (angolo);
        }

        /// <summary>
        /// Sorts the first nele values ascending in place by comparing each slot with every later
        /// one and swapping; the work grows with the square of nele.
        /// </summary>
        static public void OrdinaDouble(int nele, double[] vett)
        {
            int i, j;
            double swap;
            for (i = 0; i < nele; i++)
            {
                for (j = i; j < nele; j++)
                {
                    if (vett[j] < vett[i])
                    {
                        swap = vett[i];
                        vett[i] = vett[j];
                        vett[j] = swap;
                    }
                }
            }
        }

// vetver e' un array di n punti di tipo double
// nvert indica uno per volta gli n punti del contorno
// la verifica di appartenenza dei punti  effettuata partendo dal punto istart del vettore

        static public bool Seinte(double x, double y, double[,] vetver, int istart, int nvert)
        {
            int i;
            int j, k;
            double segno = 0.0;
            double segnoold;
            double minx, maxx, miny, maxy;
            double[] leinte = new double[2];
            double[] lesais = new double[2];
            double[,] segmretta = new double[2, 2] ;

            // Only the nvert rows starting at istart form the polygon. The point must lie strictly
            // inside their bounding box; a point on the box edge or outside it gives false without
            // any crossing test.
            minx = vetver[istart, 0];
            maxx = vetver[istart, 0];
            miny = vetver[istart, 1];
            maxy = vetver[istart, 1];

            for (i = istart + 1; i < istart+nvert; i++)
            {
                minx = vetver[i, 0] < minx ? vetver[i, 0] : minx;
                maxx = vetver[i, 0] > maxx ? vetver[i, 0] : maxx;
                miny = vetver[i, 1] < miny ? vetver[i, 1] : miny;
                maxy = vetver[i, 1] > maxy ? vetver[i, 1] : maxy;
            }

            if (x > minx && x < maxx && y > miny && y < maxy)
              {
                segmretta[0, 0] = x;
                segmretta[0, 1] = y;
                // Intfil takes the whole line through these two points, so the 5 units give only
                // its direction; the sign test below keeps the crossings on one side.
                segmretta[1, 0] = x + 5.0;    // il punto (x+5, y) viene assunto di coordinate sufficientemente esterne al contorno
                segmretta[1, 1] = y;
                int nint = 0;
                // Edges join each vertex to the next, wrapping inside the block: with istart 4 and
                // nvert 3 they are 4-5, 5-6 and 6-4.
                for (i = 0; i < nvert; i++)
                {
                    j = istart + i;
                    k = istart + (i + 1) % nvert;
                    if (Intfil(segmretta[0, 0], segmretta[0, 1],
                               segmretta[1, 0], segmretta[1, 1],
                               vetver[j, 0], vetver[j, 1],
                               vetver[k, 0], vetver[k, 1], ref leinte[0], ref leinte[1]))
                    {
                        // A crossing at a vertex is counted only by an edge whose other end does
                        // not rise above the ray. Where the boundary passes through the vertex one
                        // edge counts; at a peak both count and at a valley none, so the parity
                        // holds. Horizontal edges never reach here, because Intfil rejects
                        // parallel lines.
                        if (Math.Abs(leinte[0] - vetver[k, 0]) < 0.00001 && Math.Abs(leinte[1] - vetver[k, 1]) < 0.00001)
                        {
                            if (vetver[j, 1] - y > 0.00001)
                                continue;
                        }
                        else if (Math.Abs(leinte[0] - vetver[j, 0]) < 0.00001 && Math.Abs(leinte[1] - vetver[j, 1]) < 0.00001)
                        {
                            if (vetver[k, 1] - y > 0.00001)
                                continue;
                        }
                        // The first crossing away from the point's own x fixes the side, +1 for
                        // right or -1 for left, and later crossings count only on that side. This
                        // turns the whole line into a one-sided ray, with the side chosen by edge
                        // order. Crossings at the point's own x are skipped.
                        if (nint == 0)
                        {
                            if (Math.Abs(leinte[0] - x) > 0.00001)
                            {
                                lesais[0] = leinte[0];
                                lesais[1] = leinte[1];
                                nint++;
                                segno = (lesais[0] - x) / Math.Abs(lesais[0] - x);
                            }
                        }
                        else
                        {
                            if (Math.Abs(leinte[0] - x) > 0.00001)
                            {
                                segnoold = (leinte[0] - x) / Math.Abs(leinte[0] - x);
                                if (Math.Abs(segno - segnoold) < 0.00001)
                                {
                                    nint++;
                                    lesais[0] = leinte[0];
                                    lesais[1] = leinte[1];
                                }
                            }
                        }
                    }
                }
                if (nint % 2 == 1)    // il punto puo' stare all'interno
                    return (true);
            }
            return (false);
        }

// vetver e' un array di n punti di tipo double
// nvert indica uno per volta gli n punti del contorno

        static public bool Seinte(double x, double y, double[,] vetver, int nvert)
        {
            int i;
            double segno = 0.0;
            double segnoold;
            double minx, maxx, miny, maxy;
            double[] leinte = new double[2];
            double[] lesais = new double[2];
            double[,] segmretta = new double[2,2];

            // Same test as the overload above, with the polygon taken from row 0; the vertex and
            // side rules below work the same way.
            minx = vetver[0, 0];
            maxx = vetver[0, 0];
            miny = vetver[0, 1];
            maxy = vetver[0, 1];

            for (i = 1; i < nvert; i++)
            {
                minx = vetver[i, 0] < minx ? vetver[i, 0] : minx;
                maxx = vetver[i, 0] > maxx ? vetver[i, 0] : maxx;
                miny = vetver[i, 1] < miny ? vetver[i, 1] : miny;
                maxy = vetver[i, 1] > maxy ? vetver[i, 1] : maxy;
            }

            if (x > minx && x < maxx && y > miny && y < maxy)
                {
                    segmretta[0, 0] = x;
                    segmretta[0, 1] = y;
                    segmretta[1, 0] = x + 5.0;    // il punto (x+5, y) viene assunto di coordinate sufficientemente esterne al contorno
                    segmretta[1, 1] = y;
                    int nint = 0;
                    for (i = 0; i < nvert; i++)
                    {
                        if (Intfil(segmretta[0, 0], segmretta[0, 1],
                                   segmretta[1, 0], segmretta[1, 1],
                                   vetver[i, 0], vetver[i, 1],
                                   vetver[(i + 1) % nvert, 0], vetver[(i + 1) % nvert, 1], ref leinte[0], ref leinte[1]))
                        {
                            if (Math.Abs(leinte[0] - vetver[(i + 1) % nvert, 0]) < 0.00001
                                && Math.Abs(leinte[1] - vetver[(i + 1) % nvert, 1]) < 0.00001)
                            {
                                if (vetver[i, 1] - y > 0.00001)
                                    continue;
                            }
                            else if (Math.Abs(leinte[0] - vetver[i, 0]) < 0.00001
                                && Math.Abs(leinte[1] - vetver[i, 1]) < 0.00001)
                            {
                                if (vetver[(i + 1) % nvert, 1] - y > 0.00001)
                                    continue;
                            }  
                            if (nint == 0)
                            {
                                if (Math.Abs(leinte[0] - x) > 0.00001)
                                {
                                    lesais[0] = leinte[0];
                                    lesais[1] = leinte[1];
                                    nint++;
                                    segno = (lesais[0] - x) / Math.Abs(lesais[0] - x);
                                }
                            }
                            else
                            {
                                if (Math.Abs(leinte[0] - x) > 0.00001)
                                {
                                    segnoold = (leinte[0] - x) / Math.Abs(leinte[0] - x);
                                    if (Math.Abs(segno - segnoold) < 0.00001)
                                    {
                                        nint++;
                                        lesais[0] = leinte[0];
                                        lesais[1] = leinte[1];
                                    }
                                }
                            }
                        }
                    }
                    if (nint % 2 == 1)    // il punto puo' stare all'interno
                        return (true);
                }
            return (false);
        }
        
        /// <summary>
        /// Treats the first pair as an infinite line and the second as a segment. Both become
        /// equations a*x+b*y+c=0, the intersection is solved by Cramer's rule, and true is returned
        /// when it falls inside the segment's bounding box with a 1e-5 tolerance. For line
        /// (0,0)-(5,0) and segment (2,-1)-(2,1), the determinant is 10 and the point is (2,0),
        /// inside the box. intx and inty are written even when the box test fails.
        /// </summary>
        static public bool Intfil(double x1, double y1,
                                  double x2, double y2,
                                  double sx1, double sy1,
                                  double sx2, double sy2,
                                  ref double intx, ref double inty)
        {
            double asegr, bsegr, csegr;
            double asegs, bsegs, csegs;
            double p0x, p0y, p1x, p1y;
            double p2x, p2y, p3x, p3y;
            double appoggio;
            double anglir, anglis;


            p0x = x1;
            p0y = y1;
            p1x = x2;
            p1y = y2;
            p2x = sx1;
            p2y = sy1;
            p3x = sx2;
            p3y = sy2;

            asegr = p1y - p0y;
            bsegr = p0x - p1x;
            csegr = p1x * p0y - p0x * p1y;

            asegs = p3y - p2y;
            bsegs = p2x - p3x;
            csegs = p3x * p2y - p2x * p3y;

            anglir = Angolo(p0x, p0y, p1x, p1y);
            anglis = Angolo(p2x, p2y, p3x, p3y);

            // Lines are rejected as parallel when their direction angles differ by 0 or pi within
            // 1e-4, which covers opposite directions. The exact zero-determinant check after it
            // guards the division.
            if (Math.Abs(anglir - anglis) < 0.0001 || Math.Abs(Math.Abs(anglir - anglis) - Math.PI) < 0.0001)
                return false;

            if (asegr * bsegs - asegs * bsegr == 0.0)
                return false;
            
            intx = (bsegr * csegs - bsegs * csegr) / (asegr * bsegs - asegs * bsegr);
            inty = (asegs * csegr - asegr * csegs) / (asegr * bsegs - asegs * bsegr);

            // After these swaps, p2 holds the smaller and p3 the larger of each coordinate, giving
            // the segment's box.
            appoggio = p2x;
            p2x = p2x < p3x ? p2x : p3x;
            if (p2x == p3x)
                p3x = appoggio;

            appoggio = p2y;
            p2y = p2y < p3y ? p2y : p3y;
            if (p2y == p3y)
                p3y = appoggio;

            if (intx - p2x > 0.0 || Math.Abs(intx - p2x) < 0.00001)
                if (intx - p3x < 0.0 || Math.Abs(intx - p3x) < 0.00001)
                    if (inty - p2y > 0.0 || Math.Abs(inty - p2y) < 0.00001)
                        if (inty - p3y < 0.0 || Math.Abs(inty - p3y) < 0.00001)
                            return true;
            return false;
        }

        /// <summary>
        /// Like Intfil, but the crossing must also lie on the first segment. Its unnormalized
        /// projection onto that segment is compared with the squared length. For (0,0)-(5,0), a
        /// crossing at (2,0) gives 10 against 25 and passes; one at (6,0) gives 30 and fails.
        /// </summary>
        static public bool Intseg(double x1, double y1,
                          double x2, double y2,
                          double sx1, double sy1,
                          double sx2, double sy2,
                          ref double intx, ref double inty)
        {
            double dx, dy;
            double arcoseg, proiez;


            if (Intfil(x1, y1, x2, y2, sx1, sy1, sx2, sy2, ref intx, ref inty))
            {
                dx = intx - x1;
                dy = inty - y1;
                arcoseg = (x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1);
                proiez = dx * (x2 - x1) + dy * (y2 - y1);
                if (proiez >= -0.0000001 && proiez <= arcoseg + 0.000001)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The point counts as on the side when its projection is at least 0.001 past l1 and at
        /// most 0.001 beyond l2, and its distance from l1 differs from that projection by less than
        /// tollung, which holds only for a small sideways offset. For side (0,0)-(10,0) and point
        /// (5,0.001), the projection is 5 and the distance 5.0000001, so the result is true.
        /// </summary>
        static public bool PuntoInLato(double px, double py, double l1x, double l1y, double l2x, double l2y)
        {
            double dx, dy, dist;
            double ascissa;

            ascissa = Ascissa(px, py, l1x, l1y, l2x, l2y);

            if (ascissa < 0.001)                   // il punto e' al di fuori del lato alla partenza
                return false;
            if (ascissa > Distpian(l1x, l1y, l2x, l2y) + 0.001)  // il punto e' al di fuori del lato alla fine
                return false;

            dx = px - l1x;
            dy = py - l1y;
            dist = Math.Sqrt(dx * dx + dy * dy);
            if (Math.Abs(ascissa - dist) < tollung)     // il punto e' sul lato
                return true;

            return false;                           // il punto e' al di fuori del lato

        }

        /// <summary>
        /// Signed distance of p along the direction from p1 to p2, measured from p1 and negative
        /// before it. A segment shorter than 1e-10 returns 1e20, which PuntoInLato treats as beyond
        /// the end.
        /// </summary>
        public static double Ascissa(double px, double py, double p1x, double p1y, double p2x, double p2y)
        {
            double dx, dy, modulo;

            dx = p2x - p1x;
            dy = p2y - p1y;

            modulo = Math.Sqrt(dx * dx + dy * dy);

            if (modulo < 0.0000000001)     // il segmento ha modulo nullo
                return 1.0E+20;

            dx = dx / modulo;
            dy = dy / modulo;

            return (px - p1x) * dx + (py - p1y) * dy;
        }


        /// <summary>
        /// Inserts (intx, inty) into the first ninte rows of leinte, ordered by Ascissa, and skips
        /// a point whose position matches an existing one within 1e-6. The shift writes row
        /// ninte+1, so the array needs at least ninte+2 rows. With rows (0,0), (10,0), inserting
        /// (4,0) gives (0,0), (4,0), (10,0), and inserting (-2,0) puts it first.
        /// </summary>
        public static void OrdinaAscissa(ref double[,] leinte, ref int ninte, double intx, double inty)
        {
            int i, j;
            double ascPunto, ascNuovo;
            // Needs ninte >= 1. Once the insertion changes the first or last entry, the reference
            // line also changes. With a single entry the line runs from it to the new point.
            double finex = ninte > 1 ? leinte[ninte-1, 0] : intx;
            double finey = ninte > 1 ? leinte[ninte-1, 1] : inty;
            ascNuovo = Ascissa(intx, inty, leinte[0, 0], leinte[0, 1], finex, finey);
            for (i = 0; i < ninte; i++)
            {
                ascPunto = Ascissa(leinte[i, 0], leinte[i, 1], leinte[0, 0], leinte[0, 1], finex, finey);
                if (ascPunto > ascNuovo + 0.000001)
                {
                    for (j = ninte; j >= i; j--)
                    {
                        leinte[j + 1, 0] = leinte[j, 0];
                        leinte[j + 1, 1] = leinte[j, 1];
                    }
                    leinte[i, 0] = intx;
                    leinte[i, 1] = inty;
                    ninte = ninte + 1;
                    return;
                }
                if (Math.Abs(ascPunto - ascNuovo) < 0.000001)
                {
                    return;
                }
            }
            leinte[ninte, 0] = intx;
            leinte[ninte, 1] = inty;
            ninte = ninte + 1;
        }


    }
}
