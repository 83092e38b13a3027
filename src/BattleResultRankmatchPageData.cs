/// <summary>
/// Page data carrying a winner flag and an alreadyRankup flag.
/// </summary>
public class BattleResultRankmatchPageData : ReceivableDataBase
{
	public bool winner;
	public bool alreadyRankup;
}
