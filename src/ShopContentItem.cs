/*
 * Shows one shop entry's name, description and yen price in a scroll list row, and runs the parent
 * page's Buy coroutine when the button is clicked. UpdateItem fetches the entry by index from the
 * shared repository and caches it, so a click buys the last bound entry.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using TMPro;

public class ShopContentItem : MonoBehaviour, IScrollItem
{
    [SerializeField]
    private Text _title;
    [SerializeField]
    private Text _message;
    [SerializeField]
    private Text _price;
    [SerializeField]
    private Button _submit;
    [SerializeField]
    private ShopContentPage _parent;

    [SerializeField]
    private GameObject _disable;

    private UserShopModel _modelCache;

    // Start is called before the first frame update
    void Start()
    {
        _submit.OnClickAsObservable().Subscribe(_ =>
        {
            StartCoroutine(_parent.Buy(_modelCache));
        })
        .AddTo(gameObject);
    }

    /// <summary>
    /// コンテンツ情報を更新する
    /// </summary>
    /// <param name="index">コンテンツ情報を参照するインデックス</param>
    void IScrollItem.UpdateItem(int index)
    {
        _modelCache = SingletonMonoBehaviour<UserDataRepository>.Instance.shops[index];

        _title.text = _modelCache.Name;
        _message.text = _modelCache.Description;
        // A price of 12000 renders as ¥12,000.
        _price.text = string.Format("¥{0:#,0}", _modelCache.Price);
        // The overlay shows for any IsPossible value other than 1.
        _disable.SetActive(_modelCache.IsPossible != 1);
    }
}
