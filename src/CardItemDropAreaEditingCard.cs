/*
 * Drop target for the editing card list; adds nothing to its base.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class CardItemDropAreaEditingCard : CardItemDropAreaBase
{

}
