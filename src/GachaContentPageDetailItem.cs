/*
 * Button for one draw option of a gacha. SetInformation caches the option's index, single-draw
 * flag and model, then picks the button sprite. It fills either the daily layout, with draw count
 * and total item count, or the plain layout, with the stock count. A click hands the cached values
 * back through onSubmit.
 */
using System;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GachaContentPageDetailItem : MonoBehaviour
{
    /// <summary>
    /// Called on click with the option index, single-draw flag and model; when null, a click does
    /// nothing.
    /// </summary>
    public Action<int, bool, UserGachaDetailModel> onSubmit;

    [SerializeField]
    private Button _submit;
    [SerializeField]
    private TextMeshProUGUI _draw;
    [SerializeField]
    private TextMeshProUGUI _item;
    [SerializeField]
    private GameObject[] _objects;
    [SerializeField]
    private UI_SpriteSwitch _main;
    private int _indexCache;
    private bool _isExecOnceCache;
    private UserGachaDetailModel _model;

    private void Start()
    {
        _submit.OnClickAsObservable().Subscribe(_ => OnSubmit()).AddTo(gameObject);
    }

    private void OnSubmit()
    {
        onSubmit?.Invoke(_indexCache, _isExecOnceCache, _model);
    }

    public void SetInformation(int detailIndex, bool isExecOnce, UserGachaDetailModel model)
    {
        _indexCache = detailIndex;
        _isExecOnceCache = isExecOnce;
        // The fields are set before the sprite is chosen, because GetMainSpriteKey reads the
        // cached single-draw flag.
        _model = model;
        _main.Change(GetMainSpriteKey(model));

        if (SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.Type == (int)UserGachaType.Daily)
        {
            // All daily layouts are hidden first; _objects needs at least two entries, each with
            // Count and Num children, and the second also needs Add.
            _objects.ToList().ForEach(o => o.SetActive(false));

            // Item type 1 uses the first layout for both draw kinds: Num 100 with a max draw
            // number of 10 shows Count 10 and Num 1000 for a full draw, or 1 and 100 for a single
            // draw.
            if (model.ItemType == 1)
            {
                _objects[0].SetActive(true);
                _objects[0].transform.Find("Count").GetComponent<TextMeshProUGUI>().text = (isExecOnce ? 1 : model.GetMaxExecDrawNumber()).ToString();
                _objects[0].transform.Find("Num").GetComponent<TextMeshProUGUI>().text = (isExecOnce ? model.Num : model.GetMaxExecDrawNumber() * model.Num).ToString();
            }
            else if (!isExecOnce)
            {
                // Other item types use the second layout only for a full draw, with an extra 1
                // shown in Add.
                _objects[1].SetActive(true);
                _objects[1].transform.Find("Count").GetComponent<TextMeshProUGUI>().text = (isExecOnce ? 1 : model.GetMaxExecDrawNumber()).ToString();
                _objects[1].transform.Find("Add").GetComponent<TextMeshProUGUI>().text = $"{1}";
                _objects[1].transform.Find("Num").GetComponent<TextMeshProUGUI>().text = (isExecOnce ? model.Num : model.GetMaxExecDrawNumber() * model.Num).ToString();
            }
            else
            {
                _objects[0].SetActive(true);
                _objects[0].transform.Find("Count").GetComponent<TextMeshProUGUI>().text = (isExecOnce ? 1 : model.GetMaxExecDrawNumber()).ToString();
                _objects[0].transform.Find("Num").GetComponent<TextMeshProUGUI>().text = (isExecOnce ? model.Num : model.GetMaxExecDrawNumber() * model.Num).ToString();
            }
        }
        else
        {
            // Non-daily gachas hide the draw text and show the stock count only when the model is
            // enabled.
            _draw.gameObject.SetActive(false);
            _item.text = model.Num.ToString();
            _item.gameObject.SetActive(model.Enable == 1);    // 在庫数
        }
    }
    /// <summary>
    /// Daily keys are 0 to 2 for normal and 3 to 5 for rare, each ordered item type 1, single draw,
    /// full draw; other gachas use 6 when enabled, else 7.
    /// </summary>
    private int GetMainSpriteKey(UserGachaDetailModel model)
    {
        if (SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.Type == (int)UserGachaType.Daily)
        {
            bool isMpGacha = model.ItemType == 1;
            if (model.IsRare == 1)
            {
                return isMpGacha ? 3 : _isExecOnceCache ? 4 : 5;
            }
            else
            {
                return isMpGacha ? 0 : _isExecOnceCache ? 1 : 2;
            }
        } else
        {
            return model.Enable == 1 ? 6 : 7;
        }
    }
    private int GetBaloonSpriteKey(UserGachaDetailModel model)
    {
        return model.IsRare == 1 ? 0 : 1;
    }
}
