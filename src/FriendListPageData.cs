/// <summary>
/// Page data holding the FriendListPage.DisplayType a receiving page should use.
/// </summary>
public class FriendListPageData : ReceivableDataBase
{
    public FriendListPage.DisplayType displayType;
}
