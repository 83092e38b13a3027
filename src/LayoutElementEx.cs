/*
 * One recyclable grid cell: it holds the data index it shows, hides its panel while that index is
 * InactiveIndex (-1), and raises onRefresh on Refresh, which the grid calls for cells that
 * SetDirty marked.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class LayoutElementEx : MonoBehaviour
{
    [System.Serializable]
    public class RefreshEvent : UnityEngine.Events.UnityEvent<LayoutElementEx> { }

    // ===========================================; #Const

    public const int InactiveIndex = -1;

    // ===========================================; #Field

    public int index;
    public GameObject panel;

    public RefreshEvent onRefresh = new RefreshEvent();

    // ===========================================; #Accessor

    public bool dirty { get; private set; }
    public bool isActiveIndex { get { return index != InactiveIndex; } }

    // ===========================================; #Method

    void Start()
    {
    }

    // ------------------------------------------;

    public void Display(bool _flag)
    {
        panel.SetActive(_flag);
    }

    /// <summary>
    /// Panel visibility changes at once, while content waits for Refresh, so the grid can assign
    /// many indices before refreshing them together.
    /// </summary>
    public void SetDirty(int _newIndex)
    {
        dirty = true;
        index = _newIndex;
        Display(isActiveIndex);
    }

    public void Refresh()
    {
        dirty = false;
        if (isActiveIndex) onRefresh.Invoke(this);
    }
}
