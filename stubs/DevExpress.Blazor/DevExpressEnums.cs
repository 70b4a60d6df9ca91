// Stand-in for DevExpress's Blazor enums: only the values PortalKontrahenta uses.
namespace DevExpress.Blazor
{
    public enum DataGridSelectionMode
    {
        None
    }

    public enum DataGridColumnSortOrder
    {
        Ascending,
        Descending
    }

    public enum DataGridTextAlign
    {
        Left,
        Center,
        Right
    }

    public enum ButtonRenderStyle
    {
        Primary
    }
}
