/// <summary>
/// Receivable data carrying one GachaTopPage display type value.
/// </summary>
public class GachaTopPageData : ReceivableDataBase
{
    public GachaTopPage.DisplayType displayType;
};
