/*
 * Base for drop targets: gives a drop trigger component, added on first access and reused
 * afterwards.
 */
using UniRx.Triggers;
using UnityEngine;

public abstract class CardItemDropAreaBase : MonoBehaviour
{
    private ObservableDropTrigger _dropTrigger;
    public ObservableDropTrigger dropTrigger
    {
        get { return _dropTrigger ?? (_dropTrigger = gameObject.AddComponent<ObservableDropTrigger>()); }
    }

}
