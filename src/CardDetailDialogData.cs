/*
 * Carries what a card detail dialog needs: a display mode, a card list with a current index, a
 * single card, how it was opened, and an optional int callback.
 */
using System;

public class CardDetailDialogData : ReceivableDataBase
{
    public CardItemBase.DisplayType displayType;
    public MasterCardModel[] displayCards;
    public int current;
    public MasterCardModel cardMaster;
    public CardItemDraggable.OpenDisplayType openDisplayType;
    /// <summary>ガチャガチャ演出とかでコール</summary>
    public Action<int> callback;
}
