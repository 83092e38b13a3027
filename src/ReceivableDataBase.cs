/// <summary>
/// Empty base type for payloads that UIManager hands to IDataReceiver presenters.
/// </summary>
public abstract class ReceivableDataBase
{

}
