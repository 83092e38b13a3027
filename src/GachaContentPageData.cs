/// <summary>
/// Page data that passes one UserGachaModel to the page that receives it.
/// </summary>
public class GachaContentPageData : ReceivableDataBase
{
    public UserGachaModel gachaModel;
}
