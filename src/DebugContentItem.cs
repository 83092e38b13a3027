/*
 * Binds one row of the debug list. UpdateItem takes the DebugModel at an index from the parent
 * dialog, shows only the widget its Type calls for, and fills that widget from the DebugData
 * singleton. Edits go back through the parent's SetDebugData, keyed by model.id. The toggle uses
 * the bool OnValueChanged wired in Start, the input field uses the public string overload, and the
 * button asks the parent to start a battle.
 */
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Toggle = UnityEngine.UI.Toggle;

/// <summary>スクロール要素に設定するクラス</summary>
public class DebugContentItem : MonoBehaviour, IScrollItem
{
    [SerializeField]
    private DebugDialog _parent;
    [SerializeField]
    private InputField _inputField;
    [SerializeField]
    private UI_ToggleTwoButton _toggle;
    [SerializeField]
    private Button _button;
    [SerializeField]
    private Text _displayText;

    /// <summary>
    /// Default instance so that the handlers have a model before the first UpdateItem.
    /// </summary>
    private DebugModel model = new DebugModel();

    void Start()
    {
        _button.GetComponent<Button>().OnClickAsObservable()
               .Subscribe(_ =>
               {
                   _parent.OnStartBattle();
               })
               .AddTo(this.gameObject);
        _toggle.OnToggleChanged = (enable) => { OnValueChanged(enable); };
    }

    public void UpdateItem(int index)
    {
        // All three widgets are hidden first, so only the one matching the new Type is shown; a
        // Type not handled below leaves none visible.
        _toggle.gameObject.SetActive(false);
        _inputField.gameObject.SetActive(false);
        _button.gameObject.SetActive(false);
        model = _parent.debug[index];
        _displayText.text = string.Format("{0}", model.DisplayText);
        switch (model.Type)
        {
            case DebugType.Toggle:
                _toggle.ChangeToggle(DebugData.Instance.isShuffle);
                _toggle.gameObject.SetActive(true);
                break;
            case DebugType.InputFiled:
                _inputField.gameObject.SetActive(true);
                // Ids 2 to 5 show my life, enemy life, my energy and enemy energy; any other id
                // leaves the text as it was.
                switch (model.id)
                {
                    case 2:
                        _inputField.GetComponent<InputField>().text = string.Format("{0}", DebugData.Instance.myLife);
                        break;
                    case 3:
                        _inputField.GetComponent<InputField>().text = string.Format("{0}", DebugData.Instance.enemyLife);
                        break;
                    case 4:
                        _inputField.GetComponent<InputField>().text = string.Format("{0}", DebugData.Instance.myEnergy);
                        break;
                    case 5:
                        _inputField.GetComponent<InputField>().text = string.Format("{0}", DebugData.Instance.enemyEnergy);
                        break;
                }
                break;
            case DebugType.Button:
                _button.gameObject.SetActive(true);
                break;
        }
    }

    public void OnValueChanged(string inputText)
    {
        if (inputText.Length == 0)
        {
            return;
        }

        int value = int.Parse(inputText);
        switch (model.id)
        {
            case 2:
            case 3:
                // Life ids fall back to 7000 when the value is zero or less, so "0" sends 7000 and
                // "1200" sends 1200.
                value = value <= 0 ? 7000 : value;
                break;
            case 4:
            case 5:
                // Energy ids clamp negatives to zero, so "-3" sends 0.
                value = value <= 0 ? 0 : value;
                break;
        }

        _parent.SetDebugData(model.id, string.Format("{0}", value));
    }
    
    void OnValueChanged(bool enable)
    {
	    // The bool is sent as "True" or "False".
	    _parent.SetDebugData(model.id, string.Format("{0}",enable));
    }

}
