/*
 * One page of numbered link buttons. Display labels the child buttons with the numbers from first
 * to last and rewires each one to report its number through the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class UI_PagerElement : MonoBehaviour
{

    Button[] _links;
    /// <summary>
    /// Filled once, on first access, from the Button components among this object's children.
    /// </summary>
    public Button[] links => _links ?? (_links = GetComponentsInChildren<Button>());

    // Use this for initialization
    void Start()
    {
    }

    public void Display(int first, int last, Action<int> callback)
    {
        for (int i = first; i <= last; i++)
        {
            // Copied on each pass so every listener keeps its own number instead of the loop's
            // final value.
            int iCache = i;
            links[i - first].GetComponentInChildren<Text>().text = iCache.ToString();
            // Old listeners are removed so repeated calls don't stack. Buttons past last keep
            // their previous label and listener.
            links[i - first].onClick.RemoveAllListeners();
            links[i - first].onClick.AddListener(() => { callback(iCache); });
        }
    }
}
