/*
 * Card view subclass whose enable and per-frame hooks are empty; it adds no behavior to its base.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardItemDroppable : CardItemBase
{
    private Vector3 _defaultPosition;
    private Vector3 _defaultMousePosition;

    private void OnEnable()
    {

    }
    private void Update()
    {

    }
}
