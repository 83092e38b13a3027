/*
 * Shared base for card views. It binds a card master to the common visuals (element, frame, level
 * badge, race, cost, power, illustration), then layers per-screen extras such as owned count,
 * leader mark, new badge, gray-out and selection. Each model-specific SetInformation overload
 * first calls the master overload with displayOptional false, stores its own model, and then runs
 * DisplayOptionalData once, so the extras read that model. The display type passed in decides
 * which extras show, and it is cached for SetDisplay.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System.Linq;

public abstract class CardItemBase : MonoBehaviour
{
    public enum DisplayType
    {
        Unspecified = 0,
        CardList,       // カードリスト
        CardPowerupList,// 強化カードリスト
        CardPowerup,    // 強化メイン
        CardPowerupResult,    // 強化結果
        CardPowerupDroppable,    // 強化メイン
        CardPowerupDroppableList,// 強化カードリスト
        GachaResult,    // ガチャ結果
        DeckDetail,     // メイン画面デッキ
        DeckEdit,       // デッキ編集
        DeckEditDroppable,

        // ガチャ説明画面
        GachaContent,
        GachaContentPickup,

    }

    [SerializeField] protected FixedSpriteDictionary _elements;
    [SerializeField] protected FixedSpriteDictionary _frames;
    [SerializeField] protected FixedSpriteDictionary _levels;
    [SerializeField, Tooltip("カード詳細画面では画像で表示するため、アタッチされない場合がある")] protected Text _cost;
    [SerializeField, Tooltip("カード詳細画面では画像で表示するため、アタッチされない場合がある")] protected Text _power;
    [SerializeField] protected Text _race;
    [SerializeField] protected Text _num;
    [SerializeField] protected Image _element;
    [SerializeField] protected Image _frame;
    [SerializeField] protected Image _level;
    [SerializeField] protected Image _new;
    [SerializeField] protected Image _leader;
    [SerializeField] protected Image _userd;
    [SerializeField] protected RawImage _illust;
    [SerializeField] protected GameObject _disable;
    [SerializeField] protected GameObject _seleted;

    protected DisplayType _displayTypeCache { get; private set; }

    private ObservableEventTrigger _triggerCache;
    /// <summary>
    /// Finds the ObservableEventTrigger on this object or adds one, and caches it so the component
    /// lookup is not repeated.
    /// </summary>
    protected ObservableEventTrigger _trigger
    {
        get
        {
            if (_triggerCache == null)
            {
                _triggerCache = gameObject.GetComponent<ObservableEventTrigger>();
            }
            return _triggerCache != null ? _triggerCache : (_triggerCache = gameObject.AddComponent<ObservableEventTrigger>());
        }
    }

    private static Material _grayScaleMaterialCache;
    /// <summary>
    /// One grayscale material shared by every card view, created from the shader on first use.
    /// </summary>
    protected static Material _grayScaleMaterial
    {
        get { return _grayScaleMaterialCache ?? (_grayScaleMaterialCache = new Material(Shader.Find("Custom/UI/Glayscale"))); }
    }

    protected virtual void Start()
    {
    }

    protected virtual ImageSize GetImageSize()
    {
        return ImageSize.S;
    }

    /// <summary>
    /// Shows the disable overlay when enable is false; the leader mark shows only when enabled and
    /// the bound owned card's id equals leaderCardId.
    /// </summary>
    protected virtual void SetDisplay(bool enable, int leaderCardId)
    {
        if (_disable != null)
        {
            _disable.SetActive(!enable);
        }

        if (_leader != null)
        {
            _leader.gameObject.SetActive(enable && userModel != null && userModel.CardId == leaderCardId);
        }
    }

    /// <summary>
    /// Acts for only two display types: CardPowerupDroppableList when the evolution stack holds at
    /// most one card, and CardPowerup. Every other type leaves the overlay as it is.
    /// </summary>
    protected virtual void SetDisplay(bool enable)
    {
        if (_disable != null)
        {
            if (_displayTypeCache == DisplayType.CardPowerupDroppableList && evolutionsModel.Num <= 1)
            {
                _disable.SetActive(!enable);
            }

            if(_displayTypeCache == DisplayType.CardPowerup)
            {
                _disable.SetActive(!enable);
            }
        }
    }

    public MasterCardModel masterModel { get; private set; }
    public UserCardModel userModel { get; private set; }
    public UserGachaResultModel gachaModel { get; private set; }
    public EvolutionsCardModel evolutionsModel { get; private set; }
    public int evolutionsModelIndex { get; private set; }

    public virtual void SetInformation(MasterCardModel model, DisplayType displayType = DisplayType.Unspecified, bool displayOptional = true)
    {
        _displayTypeCache = displayType;

        // Common visuals are rebuilt only when a different master is bound, so the level badge's
        // visibility is not re-evaluated if the same master comes back with another display type.
        if (masterModel != model)
        {
            masterModel = model;
            _element.sprite = _elements.GetSprite(masterModel.Element);
            _frame.sprite = _frames.GetSprite(masterModel.Rarity);

            if (_level != null)
            {
                switch (displayType)
                {
                    case DisplayType.CardPowerupList:
                    case DisplayType.CardPowerup:
                    case DisplayType.CardPowerupResult:
                    case DisplayType.CardPowerupDroppable:
                    case DisplayType.CardPowerupDroppableList:
                    case DisplayType.DeckDetail:
                    case DisplayType.DeckEdit:
                    case DisplayType.DeckEditDroppable:
                        _level.gameObject.SetActive(true);
                        // The badge sprite is keyed by Level + 1, e.g. a master with Level 0 uses
                        // key 1.
                        _level.sprite = _levels.GetSprite(masterModel.Level + 1);
                        break;
                    default:
                        _level.gameObject.SetActive(false);
                        break;
                }
            }
            
            _race.text = model.GetRaceString();

            if (_cost != null)
            {
                _cost.text = model.Cost.ToString();
            }

            if (_power != null)
            {
                _power.text = model.Power.ToString();
            }

            // Starts loading the illustration at this view's image size into _illust; nothing
            // waits on it, so the picture can arrive after the other fields are set.
            SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(masterModel.ImgPath, GetImageSize(), _illust).Subscribe();
        }

        if (displayOptional)
        {
            // Only the master is given, so the owned card is looked up afresh: a card bound on an
            // earlier refresh may hold an old count.
            userModel = null;
            DisplayOptionalData(displayType);
        }
    }

    /// <summary>
    /// Binds an owned card. The master pass skips the extras, then userModel is set so
    /// DisplayOptionalData uses this card instead of looking one up, as long as its CardId matches
    /// the master's. leaderCardId decides the leader mark on deck screens.
    /// </summary>
    public virtual void SetInformation(UserCardModel model, DisplayType displayType = DisplayType.Unspecified, int leaderCardId = 0)
    {
        SetInformation(model.GetCardMaster(), displayType, false);

        userModel = model;

        DisplayOptionalData(displayType, leaderCardId);
    }

    /// <summary>
    /// gachaModel must be set before the extras run, since GachaResult reads its New flag for the
    /// new badge.
    /// </summary>
    public virtual void SetInformation(UserGachaResultModel model, DisplayType displayType = DisplayType.Unspecified)
    {
        SetInformation(model.GetCardMaster(), displayType, false);

        gachaModel = model;

        DisplayOptionalData(displayType);
    }

    /// <summary>
    /// Keeps the list index in evolutionsModelIndex; the powerup list types read the stack count,
    /// deck use and selection from evolutionsModel.
    /// </summary>
    public virtual void SetInformation(EvolutionsCardModel model, int index, DisplayType displayType = DisplayType.Unspecified)
    {
        SetInformation(model.GetCardMaster(), displayType, false);

        evolutionsModel = model;
		evolutionsModelIndex = index;

		DisplayOptionalData(displayType);
    }

    /// <summary>
    /// Same as the indexed overload but without an index, and it ends with SetDisplay(true), which
    /// clears the disable overlay only where SetDisplay(bool) acts.
    /// </summary>
    public virtual void SetInformation(EvolutionsCardModel model, DisplayType displayType = DisplayType.Unspecified)
    {
        SetInformation(model.GetCardMaster(), displayType, false);

        evolutionsModel = model;

        DisplayOptionalData(displayType);

		SetDisplay(true);
    }

    public void DisplayGrayScale(bool enable)
    {
        _illust.material = enable ? _grayScaleMaterial : null;
    }

	/// <summary>
	/// Writes the skill timing in yellow rich text above its description. A null skill leaves both
	/// parts empty, giving an empty colored line then a newline; a null Text is skipped.
	/// </summary>
	protected void SetSkillDescriptionText(Text text, MasterSkillModel masterSkill)
	{
        if (text == null) return;

        var timingName = masterSkill != null ? masterSkill.TimingName : string.Empty;
        var description = masterSkill != null ? masterSkill.Description : string.Empty;

        text.text = string.Format("<color=yellow>{0}</color>\n{1}", timingName, description);
	}

	private void DisplayOptionalData(DisplayType displayType, int leaderCardId = 0)
	{
        // Keeps the bound owned card when it matches the master by CardId; otherwise it takes the
        // first owned card whose master has this CardId, or null when none is owned.
        if (userModel == null || userModel.CardId != masterModel.CardId)
            userModel = SingletonMonoBehaviour<UserDataRepository>.Instance.cards.FirstOrDefault(x => x.GetCardMaster().CardId == masterModel.CardId);

        // リーダー
        if (_leader != null)
        {
            if(displayType == DisplayType.DeckDetail || displayType == DisplayType.DeckEdit || displayType == DisplayType.DeckEditDroppable)
            {
                // Deck screens light the leader mark when the owned card's id equals leaderCardId;
                // the master-only path passes 0.
                _leader.gameObject.SetActive(userModel.CardId == leaderCardId);
            }
            else
            {
                _leader.gameObject.SetActive(false);
            }
        }
        
        // new
        if(displayType == DisplayType.GachaResult)
        {
            _new.gameObject.SetActive(gachaModel.New == 1);
        }
        else
        {
            _new.gameObject.SetActive(false);
        }

        // num
        if (displayType == DisplayType.CardList)
        {
            if(userModel != null)
            {
                _num.text = string.Format("x{0}", userModel.Num);
                _num.transform.parent.gameObject.SetActive(userModel.Num > 0);
            }
            else
            {
                _num.transform.parent.gameObject.SetActive(false);
            }
        }
        else if(displayType == DisplayType.DeckEdit)
        {
            _num.text = string.Format("x{0}", userModel.Num);
            _num.transform.parent.gameObject.SetActive(userModel.Num > 1);
        }
        else if (displayType == DisplayType.CardPowerupList || displayType == DisplayType.CardPowerupDroppableList)
        {
            _num.text = string.Format("x{0}", evolutionsModel.Num);
            _num.transform.parent.gameObject.SetActive(evolutionsModel.Num > 1);
        }
        else
        {
            _num.transform.parent.gameObject.SetActive(false);
        }

        // disable
        if(displayType == DisplayType.CardList)
        {
            // Cards that are not owned are grayed out on the card list; every other type clears
            // the gray.
            DisplayGrayScale(userModel == null);
        }
        else
        {
            DisplayGrayScale(false);
        }

        // 使用
        if (displayType == DisplayType.CardPowerupList)
        {
            // Marks evolution entries that are already placed in a deck on the powerup list.
            if (evolutionsModel.InDeckCard())
            {
                _userd.gameObject.SetActive(true);
            }
            else
            {
                _userd.gameObject.SetActive(false);
            }
        }
        else if(_userd != null)
        {
            _userd.gameObject.SetActive(false);
        }

        // 選択
        if(displayType == DisplayType.CardPowerupDroppableList && _seleted != null)
        {
            if(evolutionsModel.isSelected)
            {
                _seleted.SetActive(true);
            }
            else
            {
                _seleted.SetActive(false);
            }
        }
    }
}
