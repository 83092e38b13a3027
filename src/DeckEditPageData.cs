/// <summary>
/// Carries the index into UserDataRepository.decks of the deck the edit page opens.
/// </summary>
public class DeckEditPageData : ReceivableDataBase {
    public int deckIndex;
}
