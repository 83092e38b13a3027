/*
 * Keeps one tab of a list active. Awake wires each tab's button to Change and selects the starting
 * tab. Change activates the chosen tab, deactivates the rest and reports the new index and tab to
 * OnTabChanged.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UniRx;


public class UI_TabGroup : MonoBehaviour {

    public Action<int,UI_Tab> OnTabChanged;
    public int index { get; private set; }
    [SerializeField]
    int _defaultIndex;
    [SerializeField]
    List<UI_Tab> _list;
    bool isChanged;

    void Awake()
    {
        if (_list.Count <= 0)
            return;
        for(int i = 0; i < _list.Count; i++)
        {
            int indexCache = i;
            // indexCache gives each subscription its own index; the loop variable alone would be
            // shared by all of them.
            _list[i].button.OnClickAsObservable().Subscribe(_ => Change(indexCache)).AddTo(gameObject);
        }

        // An out-of-range default falls back to 0: with 3 tabs, a default of 5 opens tab 0.
        Change(_defaultIndex < 0 || _defaultIndex >= _list.Count ? 0 : _defaultIndex);
    }

    /// <summary>
    /// The value is read only in Awake, so setting it afterwards does not change the selected tab.
    /// </summary>
    public int defaultIndex { set { _defaultIndex = value; } }

    public void Change(int newIndex)
    {
        isChanged = true;
        // An out-of-range index is ignored, leaving the current tab and index as they were.
        if (newIndex < 0 || newIndex >= _list.Count)
            return;

        index = newIndex;
        for (int i = 0; i < _list.Count; i++)
            _list[i].SetActive(i == index);

        if (OnTabChanged != null)
            OnTabChanged(index, _list[index]);
    }
}
