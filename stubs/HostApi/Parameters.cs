// Stand-in of the host CAD program's API (not the host's code): the parameter enumerations that
// the plug-in names. Other built-in parameters are used as plain numbers cast to BuiltInParameter.
namespace Autodesk.Revit.Parameters
{
    public enum StorageType { None, Integer, Double, String, Element }

    public enum ParameterType { Invalid, Angle }

    public enum BuiltInParameterGroup
    {
        INVALID = -1,
        // The group that holds a member's section rotation.
        PG_GEOMETRY = -5000112
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        PHY_MATERIAL_PARAM_BEHAVIOR = -2000001,
        PHY_MATERIAL_PARAM_TYPE,
        PHY_MATERIAL_PARAM_YOUNG_MOD1,
        PHY_MATERIAL_PARAM_POISSON_MOD1,
        PHY_MATERIAL_PARAM_SHEAR_MOD1,
        PHY_MATERIAL_PARAM_EXP_COEFF1,
        PHY_MATERIAL_PARAM_UNIT_WEIGHT
    }
}
