// Stand-in for SAP Crystal Reports' CrystalDecisions.Shared.ExportFormatType: only the format the app uses.
namespace CrystalDecisions.Shared
{
    public enum ExportFormatType
    {
        PortableDocFormat
    }
}
