/// <summary>
/// Holds the three date parts, as strings, that the confirmation dialog formats.
/// </summary>
public class AgeVerificationConfirmDialogData : ReceivableDataBase
{
	public string year;

	public string month;

	public string day;
}
