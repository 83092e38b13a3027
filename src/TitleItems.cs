/*
 * Fills one scroll row of title buttons from displayingTitles and hides slots past the end of the
 * list. Each click replaces editingTitleIds with a new tuple. A Before title changes Item1 and an
 * After title changes Item2, and the other item is kept.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One scroll row holds several title buttons; the row at rowIndex covers titles in groups of
/// _children.Length.
/// </summary>
public class TitleItems : MonoBehaviour, IScrollItem
{
    [SerializeField]
    private GameObject[] _children;

    private void Start()
    {
    }

    public void UpdateItem(int rowIndex)
    {
        var titles = UserDataRepository.Instance.displayingTitles;
        // With 4 children and rowIndex 2, the row covers titles 8 to 11. If there are only 10
        // titles, slots 2 and 3 stay hidden.
        var index = _children.Length * rowIndex;
        for(int i = 0; i < _children.Length; i++)
        {
            _children[i].gameObject.SetActive(false);
            if (index + i >= titles.Length) continue;
            var title = titles[index + i];
            var text = _children[i].GetComponentInChildren<Text>(true);
            // The max size is pinned to the configured font size, so best fit can only shrink the
            // text. Best fit is switched on only for titles longer than 6 characters.
            text.resizeTextMaxSize = text.fontSize;
            text.text = title.GetTitleMaster().Title;
            text.resizeTextForBestFit = text.text.Length > 6;
            // Rows are reused, so earlier listeners are removed first. Otherwise one click would
            // also apply titles bound earlier.
            _children[i].GetComponentInChildren<Button>(true).onClick.RemoveAllListeners();
            // The lambda captures title, which is declared inside the loop body, so each button
            // keeps its own title.
            _children[i].GetComponentInChildren<Button>(true).onClick.AddListener(() =>
            {
                if (title.GetTitleMaster().BeforeAfterFlg == Title.BeforeAfterFlg.Before)
                {
                    // Tuple is immutable, so a new one is built with one side replaced;
                    // editingTitleIds must already be non-null. A flag that is neither Before nor
                    // After leaves it unchanged.
                    UserDataRepository.Instance.editingTitleIds = new Tuple<int, int>(title.TitleId, UserDataRepository.Instance.editingTitleIds.Item2);
                }
                else if (title.GetTitleMaster().BeforeAfterFlg == Title.BeforeAfterFlg.After)
                {
                    UserDataRepository.Instance.editingTitleIds = new Tuple<int, int>(UserDataRepository.Instance.editingTitleIds.Item1, title.TitleId);
                }
            });
            _children[i].gameObject.SetActive(true);
        }
    }
}
