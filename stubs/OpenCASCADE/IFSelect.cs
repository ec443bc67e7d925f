// Stand-in for OpenCASCADE's IFSelect package (.NET binding): the data-exchange status enums, as in OCCT.
namespace IFSelect
{
    public enum IFSelect_ReturnStatus { IFSelect_RetVoid, IFSelect_RetDone, IFSelect_RetError, IFSelect_RetFail, IFSelect_RetStop }

    public enum IFSelect_PrintCount
    {
        IFSelect_ItemsByEntity, IFSelect_CountByItem, IFSelect_ShortByItem, IFSelect_ListByItem, IFSelect_EntitiesByItem,
        IFSelect_CountSummary, IFSelect_GeneralInfo, IFSelect_Mapping, IFSelect_ResultCount
    }
}
