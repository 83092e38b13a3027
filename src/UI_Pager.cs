/*
 * Builds a scrolling set of pages of numbered links for a list of a given length. Display must run
 * first: it stores the length, clears the scroll snap and refills it with one copy of the page
 * template per page. Refresh then tells each page which item numbers, counting from 1, its buttons
 * show.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;
using System;

public class UI_Pager : MonoBehaviour
{
    [SerializeField]
    HorizontalScrollSnapEx _scrollSnap;
    [SerializeField]
    UI_PagerElement _element;

    int lengthCache;

    public Action<int> callback;

    // Use this for initialization
    void Start()
    {
    }

    void Callback(int index)
    {
    }

    public void Display(int length)
    {
        lengthCache = length;
        _scrollSnap.RemoveAllChildren();
        // Example: 23 items with 5 links per page gives ceil(4.6) = 5 pages.
        int displayNum = Mathf.CeilToInt((float)lengthCache / (float)_element.links.Length); // 表示数/1ページ毎の表示数=ページ数。端数を切り上げ
        for (int i = 0; i < displayNum; i++)
        {
            GameObject e = Instantiate(_element.gameObject);
            _scrollSnap.AddChild(e);
        }
    }

    public void Refresh()
    {
        for (int i = 0; i < _scrollSnap.ChildObjects.Length; i++)
        {
            // Example with 23 items and 5 links: page 4 gets startnum 20 and maxnum min(25, 23) =
            // 23, so it shows 21 to 23. The pre-increment turns the zero-based start into a
            // one-based first number.
            int startnum = i * _element.links.Length;
            int maxnum = Mathf.Min(startnum + _element.links.Length, lengthCache);

            _scrollSnap.ChildObjects[i].GetComponent<UI_PagerElement>().Display(++startnum, maxnum, Callback);
        }
    }
}
