/*
 * Drop target for the editing deck; adds nothing to its base.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class CardItemDropAreaEditingDeck : CardItemDropAreaBase
{
    
}
