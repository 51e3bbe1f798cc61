/*
 * Implements a Revit external command that opens a modal export form built from the command data.
 * Two helpers turn Revit parameters into text: one formats a single value according to its storage
 * type, and the other joins a whole parameter set into a header followed by one "name  :  value"
 * line per parameter.
 */
#region Namespace Declaration

using System;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.Geometry;
using Autodesk.Revit.Collections;
using Autodesk.Revit.Parameters;
using Autodesk.Revit.Symbols;
using Autodesk.Revit.Elements;

#endregion

namespace Revit.SDK.Samples.DolwinExport.CS
{
    /// <summary>
    /// Implements the Revit add-in interface IExternalCommand
    /// </summary>
    public class DolwinExport : Autodesk.Revit.IExternalCommand
    {
        /// <summary>
        /// Blocks until the modal form closes, then returns Succeeded; message and elements are not
        /// used.
        /// </summary>
        public Autodesk.Revit.IExternalCommand.Result Execute(
          Autodesk.Revit.ExternalCommandData commandData, 
          ref string message, 
          Autodesk.Revit.ElementSet elements)
        {
            DolwinExportForm fexport = new DolwinExportForm(commandData);

            fexport.ShowDialog();

            return Autodesk.Revit.IExternalCommand.Result.Succeeded;
        }



        /// <summary>
        /// Returns the placeholder "boh" when either argument is null, when the storage type is
        /// None, or when an element id matches no element in the document.
        /// </summary>
        public string SingleRevitParamToString(Autodesk.Revit.Document rvtDoc, Parameter rvtpar)
        {
            string strres = "boh";
            if (rvtDoc == null) return strres;
            if (rvtpar == null) return strres;
             
            
            switch(rvtpar.StorageType)
            {
                case (StorageType.Double):

                    // Formats the raw stored double with ToString, so the output follows the
                    // current culture.
                    strres = rvtpar.AsDouble().ToString();
                    break;
                case (StorageType.Element):
                    {
                        // Element storage is shown as the referenced element's Name, which is
                        // resolved through the document by id.
                        ElementId paredid = rvtpar.AsElementId();
                        Autodesk.Revit.Element parel = rvtDoc.get_Element(ref paredid);
                        if(parel != null)
                            strres = parel.Name;
                        break;
                    }
                case (StorageType.Integer):

                    strres = rvtpar.AsInteger().ToString();
                    break;
                case (StorageType.String):

                    strres = rvtpar.AsString();
                    break;
                case (StorageType.None):
                    break;
                default:
                    break;
            }
            return strres;
        }




        public string RevitParamsSetToString(Autodesk.Revit.Document rvtDoc, ParameterSet rvtparams)
        {
            string strres = "DATI TIPO SEZIONE E ALTRO\n";
            // Null or empty input yields the header plus " non so nulla", with no parameter lines.
            if(rvtDoc == null || rvtparams == null || rvtparams.IsEmpty) return strres + " non so nulla";
            foreach(Parameter pare in rvtparams)
                strres = strres + pare.Definition.Name + "  :  " + SingleRevitParamToString(rvtDoc, pare) + "\n";

            return strres;

        }


    }
}
