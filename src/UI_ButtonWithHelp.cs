/*
 * Shows a help balloon while the player holds the icon and removes it when the press ends. Start
 * builds two pointer streams: a down on the icon shows help, and the first of up, exit or click
 * hides it. OnShowHelp instantiates the balloon prefab under this object and fills it with a
 * directly set string or a localized text looked up by key. OnHideHelp destroys the balloon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Unity.Linq;
using UniRx;
using UniRx.Triggers;

public class UI_ButtonWithHelp : MonoBehaviour
{
    [SerializeField]
    string _helpTextKey;
    [SerializeField]
    Button _button;
    [SerializeField]
    Image _icon;
    [SerializeField]
    GameObject _helpBadge;
    [SerializeField]
    GameObject _helpObjectProto;

    GameObject _helpObjectCache; // プレハブが入る

    string _directHelpString;

    public Button button => _button;

    // Use this for initialization
    void Start()
    {
        // ボタン長押し
        IObservable<PointerEventData> dwon = _icon.OnPointerDownAsObservable();
        // Amb follows whichever of the three sources fires first, so releasing, leaving the icon
        // or clicking all end a press.
        IObservable<PointerEventData> up = Observable.Amb(_icon.OnPointerUpAsObservable(), _icon.OnPointerExitAsObservable(), _icon.OnPointerClickAsObservable());
        // TakeUntil ends each stream when the other one fires, and RepeatUntilDestroy subscribes
        // again. Presses and releases therefore keep alternating until this object is destroyed.
        dwon.TakeUntil(up).RepeatUntilDestroy(gameObject).Subscribe(_ => OnShowHelp()).AddTo(gameObject);
        up.TakeUntil(dwon).RepeatUntilDestroy(gameObject).Subscribe(_ => OnHideHelp()).AddTo(gameObject);
    }

    void OnShowHelp()
    {

        // Created inactive so the text is set before activation, which makes UI_Help's OnEnable
        // animation play with the final text already in place.
        _helpObjectCache = gameObject.Add(_helpObjectProto, setActive: false);
        // A direct string, once set, takes priority over the localization key. A null or empty
        // direct string falls back to the key.
        _helpObjectCache.GetComponent<UI_Help>().SetHelpText(string.IsNullOrEmpty(_directHelpString) ? SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText(_helpTextKey) : _directHelpString);
        _helpObjectCache.SetActive(true);
    }

    void OnHideHelp()
    {
        if (_helpObjectCache != null)
        {
            // DestroyImmediate removes the balloon in the same frame as the release.
            DestroyImmediate(_helpObjectCache);
        }
    }

    public void SetHelpTextDirect(string helpText)
    {
        _directHelpString = helpText;
    }
}
