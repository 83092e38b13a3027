/// <summary>
/// Page data carrying which display type a MultiRoomPage should use.
/// </summary>
public class MultiRoomPageData : ReceivableDataBase
{
    public MultiRoomPage.DisplayType displayType;
}
