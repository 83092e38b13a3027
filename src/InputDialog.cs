/*
 * Text entry dialog whose title, intro, starting value and length limit come from InputDialogData.
 * Typed text is filtered to Japanese kana and kanji, ASCII letters, digits, symbols and
 * whitespace, and listed full-width symbols, then cut to the limit when editing ends. Submit
 * copies the text into the repository's editingString and answers Yes only if it is non-empty.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Text.RegularExpressions;

public class InputDialogData : ReceivableDataBase
{
    public string title;
    public string introText;
    public string initialValue;
    public int maxLength;
}

public class InputDialog : DialogPresenter, IBackButton, IDataReceiver
{
    [SerializeField] private Text _title;
    [SerializeField] private Text _intro;
    [SerializeField] private InputField _input;
    [SerializeField] private Button _submit;
    [SerializeField] private Button _cancel;

    private InputDialogData _data;

    private void Start()
    {
        // The cancel button is optional and only wired when assigned.
        if (_cancel != null)
            _cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(gameObject);

        _submit.OnClickAsObservable().Subscribe(_ => OnSubmit()).AddTo(gameObject);
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();

        _title.text = _data.title;
        _intro.text = _data.introText;
        _input.text = _data.initialValue;
    }

    private void OnCancel()
    {
        _decisionType = DecisionType.No;
    }

    public void OnValueChanged(string text)
    {
        // 不正な文字列が入力されたとき、正規表現に一致した文字だけを抽出する
        var result = CheckString(text);
        // Setting the field only on a change stops a loop, since assigning text raises a value
        // change again, and the second call finds nothing to strip.
        if (!text.Equals(result))
        {
            _input.text = result;
        }
    }

    public void OnEndEdit(string text)
    {
        // A maxLength of 0 or less means no limit; with 8, a 10-character text keeps its first 8
        // characters by removing 2 from index 8.
        if (_data.maxLength >= 1 && text.Length >= _data.maxLength + 1)
        {
            _input.text = _input.text.Remove(_data.maxLength, _input.text.Length - _data.maxLength);
        }
    }

    private string CheckString(string text)
    {
        var output = string.Empty;
        foreach (var c in text)
        {
            // Surrogate halves are dropped one by one, so an emoji such as one typed as a pair is
            // removed entirely.
            if (char.IsSurrogate(c)) { continue; }
            // Each character is tested alone against five classes and kept if any one matches; for
            // example, "aé" becomes "a".
            var c2 = string.Empty + c;
            if (!Regex.IsMatch(c2, @"^\p{IsHiragana}+$") //ひらがな
                && !Regex.IsMatch(c2, @"^[\p{IsKatakana}\u31F0-\u31FF\u3099-\u309C\uFF65-\uFF9F]+$") //カタカナ（半角カナ、カタカナ拡張、全角中点、濁点・半濁点、半角カタカナ・中点等含む）
                && !Regex.IsMatch(c2, @"[\p{IsCJKUnifiedIdeographs}\p{IsCJKCompatibilityIdeographs}\p{IsCJKUnifiedIdeographsExtensionA}]|[\uD840-\uD869][\uDC00-\uDFFF]|\uD869[\uDC00-\uDEDF]") //漢字（サロゲートペア含む、但しCJK統合漢字拡張Fは未対応）
                && !Regex.IsMatch(c2, @"^[a-zA-Z0-9!-/:-@≠\[-`{-~\s]+$") //半角英数字記号含む
                && !Regex.IsMatch(c2, @"^[！”＃＄％＆’（）＝～｜‘｛＋＊｝＜＞？＿－＾￥＠「；：」、。・]+$")//全角記号含む
            )
            { continue; }

            output += c2;
        }
        return output;
    }

    private void OnSubmit()
    {
        // Stored even when empty, but only non-empty text sets Yes, so an empty submit leaves the
        // dialog waiting.
        SingletonMonoBehaviour<UserDataRepository>.Instance.editingString = _input.text;
		
		if(SingletonMonoBehaviour<UserDataRepository>.Instance.editingString.Length > 0)
			_decisionType = DecisionType.Yes;
    }

    void IBackButton.OnBack()
    {
        // In the Title scene back is ignored, so the dialog can only close through submit there.
        if (SceneManagerHelper.ActiveSceneName != Scene.Title.ToString())
            OnCancel();
    }

    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        _data = data as InputDialogData;
    }
}
