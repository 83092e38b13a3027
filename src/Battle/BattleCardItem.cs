/*
 * Shows one card in battle and keeps its visual state in step with game actions: master data sets
 * the element icon, frame and race text, and SetTexture or SetTextureCoroutine loads the
 * illustration and sleeve images. SetStatus and StatusChange update cost and power text, and also
 * the summon-side displays once CreateSummonObject has built them. Placement methods (SetHand,
 * ChangeCard, SetTrigger, CatchMove, Select/UnSelect) move the card and switch its render layer
 * and sorting order. Remove clears the field slot, unregisters the card and destroys it with its
 * summon objects. SetMasterData must run before the texture, power and summon calls, since they
 * read the stored master card.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Rendering;

namespace Battle
{
    /// <summary>
    /// Cost and power are held separately from the master card, so they can differ from the master
    /// values after StatusChange, while element and rarity are copied once from master data.
    /// </summary>
    public class BattleCardItem : MonoBehaviour
    {
        /// <summary>
        /// Sprite lookup keyed by the element number; SetMasterData picks the element icon from it.
        /// </summary>
        [SerializeField] protected FixedSpriteDictionary _elements;
        /// <summary>
        /// Sprite lookup keyed by rarity; SetMasterData picks the card frame from it.
        /// </summary>
        [SerializeField] protected FixedSpriteDictionary _frames;
        [SerializeField] protected TextMeshPro costText;
        [SerializeField] protected TextMeshPro raceText;
        [SerializeField] protected TextMeshPro powerText;
        [SerializeField] protected SpriteRenderer elementIcon;
        [SerializeField] protected SpriteRenderer cardFrame;
        [SerializeField] protected SpriteRenderer cardIllust;
        [SerializeField] protected SortingGroup sortGroup;
        [SerializeField] protected SpriteRenderer sleeveImage;
        [SerializeField] private ParticleSystem _selector;

        private MasterCardModel _card;
        private bool _isSelect;
        private bool _isSelf;
        private bool _isDrag;
        private bool _isToken;
        /// <summary>
        /// Holds the order given by SetOrderInLayer, so UnSelect can restore it after Select raises
        /// the card to order 10.
        /// </summary>
        private int sortLayer;
        private long _selectId;
        /// <summary>
        /// The summon and its cost and power displays stay null until CreateSummonObject builds
        /// them; the setters skip them while they are null.
        /// </summary>
        private BattleSummon _summon;
        private StatusSummonCost _summonCost;
        private StatusSummonPower _summonPower;
        private bool _isActionFlag;
        private CardLocate _locate;
        /// <summary>
        /// Base point for Select and UnSelect tweens, supplied through SetHandPosition.
        /// </summary>
        private Vector3 handPosition;
        private int _element; // 属性
        private int _cost;    // コスト
        private int _power;   // 攻撃力
        private int _rarity;  // レアリティ

        private ObservableEventTrigger _triggerCache;
        protected ObservableEventTrigger _trigger
        {
            get
            {
                // The trigger component is added on first access only and cached, so later uses
                // share one component.
                return _triggerCache ?? (_triggerCache = this.gameObject.AddComponent<ObservableEventTrigger>());
            }
        }

        public List<string> Effects { get; set; }

        /// <summary>
        /// Size requested for the illustration; subclasses may override it, while the sleeve always
        /// loads at size S.
        /// </summary>
        protected virtual ImageSize GetImageSize() => ImageSize.S;

        /// <summary>
        /// マスターデータセット
        /// </summary>
        public void SetMasterData(MasterCardModel master)
        {
            // A null master is ignored, and passing the same instance again skips all sprite and
            // text work; cost and power are not taken from the master here and must come through
            // SetStatus.
            if (master == null) return;
            if (_card == master) return;

            _card = master;

            _element = _card.Element;
            _rarity = _card.Rarity;

            elementIcon.sprite = _elements.GetSprite(_element);
            cardFrame.sprite = _frames.GetSprite(_card.Rarity);

            raceText.text = master.GetRaceString();
        }

        /// <summary>
        /// テクスチャセット
        /// </summary>
        public void SetTexture(PlayerData playerData)
        {
            var sleeveModel = playerData.GetMasterCardSleeve();
            var sleeveIllust = sleeveImage.GetComponent<SpriteRenderer>();
            // Both loads are started without waiting, so the images may appear after this returns;
            // _card must already be set by SetMasterData.
            AssetLoader.Instance.SetTextureAsObservable(_card.ImgPath, GetImageSize(), cardIllust).Subscribe();
            AssetLoader.Instance.SetTextureAsObservable(sleeveModel.ImgPath, ImageSize.S, sleeveIllust).Subscribe();
        }

        /// <summary>
        /// テクスチャセット
        /// </summary>
        public IEnumerator SetTextureCoroutine(PlayerData player, bool sync = false)
        {
            var sleeveModel = player.GetMasterCardSleeve();
            var sleeveIllust = sleeveImage.GetComponent<SpriteRenderer>();

            // With sync the coroutine waits for the illustration, then the sleeve, one after the
            // other; otherwise it starts both loads and yields one frame.
            if (sync)
            {
                yield return AssetLoader.Instance.SetTextureAsObservable(_card.ImgPath, GetImageSize(), cardIllust).StartAsCoroutine();
                yield return AssetLoader.Instance.SetTextureAsObservable(sleeveModel.ImgPath, ImageSize.S, sleeveIllust).StartAsCoroutine();
            }
            else
            {
                AssetLoader.Instance.SetTextureAsObservable(_card.ImgPath, GetImageSize(), cardIllust).Subscribe();
                AssetLoader.Instance.SetTextureAsObservable(sleeveModel.ImgPath, ImageSize.S, sleeveIllust).Subscribe();
                yield return null;
            }
        }


        /// <summary>
        /// ステータスセット
        /// </summary>
        public void SetStatus(int cost, int power)
        {
            SetCost(cost);
            SetPower(power);
        }

        /// <summary>
        /// ステータス変更
        /// </summary>
        public void StatusChange(string parameter, int value)
        {
            // "cost" replaces the cost, "power" goes through ChangePower rather than SetPower, and
            // any other key logs a NotSupportedException and leaves the card unchanged.
            switch (parameter)
            {
                case "cost":
                    SetCost(value);
                    break;
                case "power":
                    ChangePower(value);
                    break;
                default:
                    Debug.LogException(new NotSupportedException());
                    break;
            }
        }

        /// <summary>
        /// コストセット
        /// </summary>
        public void SetCost(int cost)
        {
            _cost = cost;
            if (costText != null) { costText.text = _cost.ToString(); }
            if (_summonCost != null) { _summonCost.SetCost(_cost); }
        }

        /// <summary>
        /// パワーセット
        /// </summary>
        public void SetPower(int power)
        {
            _power = power;
            if (powerText != null) { powerText.text = _power.ToString(); }
            // The summon power display gets the master power as its base together with the current
            // value.
            if (_summonPower != null) { _summonPower.Set(_card.Power, _power); }
        }

        /// <summary>
        /// パワー増減
        /// </summary>
        public void ChangePower(int power)
        {
            _power = power;
            if (powerText != null) { powerText.text = _power.ToString(); }
            // Same as SetPower but calls Change on the summon display instead of Set, with the
            // master power as base.
            if (_summonPower != null) { _summonPower.Change(_card.Power, _power); }
        }

        /// <summary>
        /// レイヤーセット
        /// </summary>
        public void SetOrderInLayer(int value)
        {
            sortLayer = value;
            SetSortlayer(sortLayer);
        }

        /// <summary>
        /// Writes the order to both the sorting group and the sleeve but leaves sortLayer alone, so
        /// temporary orders such as Select's 10 or the field's 0 can be undone.
        /// </summary>
        private void SetSortlayer(int value)
        {
            sortGroup.sortingOrder = value;
            sleeveImage.sortingOrder = value;
        }

        public int GetLayer()
        {
            return sortGroup.sortingOrder;
        }

        /// <summary>
        /// 手札レイヤー
        /// </summary>
        public void HandCardLayer()
        {
            BattleManager.SetLayer(this.gameObject, LayerMask.NameToLayer(BattleConst.BATTLE_FIELD_UI));
        }

        /// <summary>
        /// フィールドカードレイヤー
        /// </summary>
        public void SummonCardLayer()
        {
            BattleManager.SetLayer(this.gameObject, LayerMask.NameToLayer(BattleConst.BATTLE_FIELD_LAYER));
            // Field cards are reset to order 0 after moving to the field layer.
            SetSortlayer(0);
        }

        /// <summary>
        /// 召喚物生成
        /// </summary>
        public void CreateSummonObject()
        {
            // Each part is built only if missing, so repeated calls reuse existing objects; the
            // summon comes first because the cost and power displays are given its transform as
            // their target.
            if (_summon == null)
            {
                _summon = Instantiate(BattleResources.Instance.SummonPrefab, BattleManager.Instance.BattleField);
                _summon.Field = FieldManager.Instance.GetField(this);
            }

            if (_summonCost == null)
            {
                _summonCost = Instantiate(BattleResources.Instance.SummonCostPrefab, BattleManager.Instance.BattleField);
                _summonCost.gameObject.GetComponent<Target2DScreen>().SetTarget(_summon.transform, BattleManager.Instance.FieldCamera, BattleManager.Instance.UICamera);
                _summonCost.SetCost(_cost);
                // Placed at height 1000 when created; the Target2DScreen set above is given the
                // summon transform and the field and UI cameras.
                _summonCost.transform.position = new Vector3(0f, 1000f, 0f);
            }

            if (_summonPower == null)
            {
                _summonPower = Instantiate(BattleResources.Instance.SummonPowerPrefab, BattleManager.Instance.BattleField);
                _summonPower.gameObject.GetComponent<Target2DScreen>().SetTarget(_summon.transform, BattleManager.Instance.FieldCamera, BattleManager.Instance.UICamera);
                // Uses the current _power, so a value set by SetStatus before creation carries
                // over to the display.
                _summonPower.Set(_card.Power, _power);
                _summonPower.transform.position = new Vector3(0f, 1000f, 0f);
            }

            // All three objects end up hidden, whether new or reused; SummonActive shows them.
            _summon.gameObject.SetActive(false);
            _summonCost.gameObject.SetActive(false);
            _summonPower.gameObject.SetActive(false);
        }

        /// <summary>
        /// 召喚物変更
        /// </summary>
        public void SummonActive(bool value)
        {
            // The helper skips null parts, so this is harmless before CreateSummonObject.
            SetActive(_summon, value);
            SetActive(_summonCost, value);
            SetActive(_summonPower, value);
        }

        /// <summary>
        /// トリガー設定
        /// </summary>
        public void SetTrigger(Vector3 pos)
        {
            BattleManager.SetLayer(this.gameObject, LayerMask.NameToLayer(BattleConst.BATTLE_FIELD_LAYER));
            // Lifted 2 units above the given point.
            this.transform.position = pos + new Vector3(0f, 2f, 0f);

            // The player's own card is tilted 90° about X and its illustration drawn at half
            // alpha; the opponent's is turned 180° about Y, then -90° about X.
            if (isSelf)
            {
                this.transform.rotation = Quaternion.AngleAxis(90f, Vector3.right);
                cardIllust.color = new Color(1f, 1f, 1f, 0.5f);
            }
            else
            {
                this.transform.rotation = Quaternion.AngleAxis(180f, Vector3.up);
                this.transform.rotation *= Quaternion.AngleAxis(-90f, Vector3.right);
            }

            SetSortlayer(0);
        }

        /// <summary>
        /// ドラッグ中の動作
        /// </summary>
        public void CatchMove(Vector3 pos)
        {
            // Viewport coordinates run 0 to 1: x 0 gives a Y angle of 30, x 0.5 gives 0, x 1 gives
            // -30, and y 1 tilts 30 about X.
            var localpos = BattleManager.Instance.UICamera.ScreenToViewportPoint(pos);
            var posY = localpos.y * 30f;
            var posX = -(localpos.x * 60f - 30f);
            this.transform.DORotate(new Vector3(posY, posX, 0f), 0.1f);
            // Position follows the pointer at once while the rotation tweens over 0.1 s.
            this.transform.position = BattleManager.Instance.UICamera.ScreenToWorldPoint(pos);

            this._isDrag = true;
        }

        /// <summary>
        /// 手札に戻る
        /// </summary>
        public void SetHand()
        {
            _isSelect = false;
            BattleManager.SetLayer(this.gameObject, LayerMask.NameToLayer(BattleConst.BATTLE_FIELD_UI));
            // The player's card goes to (5, -7, 0) and the opponent's to (-5, 7, 0).
            this.transform.position = isSelf ? new Vector3(5f, -7f, 0f) : new Vector3(-5f, 7f, 0f);
            // Zero-duration tweens apply the rotation and the 0.5 scale at once.
            this.transform.DORotate(new Vector3(0f, 180f, 0f), 0f);
            this.transform.DOScale(0.5f, 0f);
            gameObject.SetActive(true);
        }

        /// <summary>
        /// 交換
        /// </summary>
        public void ChangeCard(Vector3 pos)
        {
            _isSelect = false;
            BattleManager.SetLayer(this.gameObject, LayerMask.NameToLayer(BattleConst.BATTLE_FIELD_UI));
            this.transform.position = pos;
            this.transform.DORotate(new Vector3(0f, 180f, 0f), 0f);
            this.transform.DOScale(0.5f, 0f);
            gameObject.SetActive(true);
        }

        /// <summary>
        /// 選別中
        /// </summary>
        public void Select()
        {
            _isSelect = true;
            // Moves 0.5 up and 0.5 toward -Z from handPosition over 0.1 s and draws above the
            // other hand cards.
            this.transform.DOMove(handPosition + Vector3.up * 0.5f + new Vector3(0f, 0f, -0.5f), 0.1f);
            SetSortlayer(10);
        }

        /// <summary>
        /// 選別解除
        /// </summary>
        public void UnSelect()
        {
            _isSelect = false;
            this.transform.DOMove(handPosition, 0.1f);
            // Restores the order saved by SetOrderInLayer.
            SetSortlayer(sortLayer);
        }

        /// <summary>
        /// 消える
        /// </summary>
        public void Remove()
        {
            // The field slot is reset before the card is removed from CardManager, and the summon
            // objects are destroyed before the card itself.
            var field = FieldManager.Instance.GetField(this);

            if (field != null)
            {
                field.Reset();
            }

            CardManager.Instance.RemoveCard(this);

            if (_summon != null) { Destroy(_summon.gameObject); }
            if (_summonCost != null) { Destroy(_summonCost.gameObject); }
            if (_summonPower != null) { Destroy(_summonPower.gameObject); }

            Destroy(this.gameObject);
        }

        private static void SetActive(Component component, bool value)
        {
            // Uses Unity's null check, which also treats destroyed objects as null.
            if (component != null && component.gameObject != null)
            {
                component.gameObject.SetActive(value);
            }
        }

        public void OnSelector()
        {
            _selector.gameObject.SetActive(true);
        }

        public void OffSelector()
        {
            _selector.gameObject.SetActive(false);
        }

        /// <summary>
        /// 位置更新
        /// </summary>
        public void SetHandPosition(Vector3 pos)
        {
            handPosition = pos;
        }

        /// <summary>
        /// 選択中フラグ
        /// </summary>
        public bool isSelect { get { return _isSelect; } set { _isSelect = value; } }

        /// <summary>
        /// プレイヤー用フラグ
        /// </summary>
        public bool isSelf { get { return _isSelf; } set { _isSelf = value; } }

        /// <summary>
        /// ドラッグフラグ
        /// </summary>
        public bool isDrag { get { return _isDrag; } set { _isDrag = value; } }

        /// <summary>
        /// フィールドカードフラグ
        /// </summary>
        public bool isToken { get { return _isToken; } set { _isToken = value; } }

        /// <summary>
        /// ホールドID
        /// </summary>
        public long selectId { get { return _selectId; } set { _selectId = value; } }

        /// <summary>
        /// 召喚物
        /// </summary>
        public BattleSummon summon { get { return _summon; } set { _summon = value; } }

        /// <summary>
        /// 攻撃力のサモン情報を返却
        /// </summary>
        public StatusSummonPower GetSummonPower()
        {
            return _summonPower;
        }

        /// <summary>
        /// カードのマスターを返却
        /// </summary>
        public MasterCardModel GetMasterCard()
        {
            return _card;
        }

        /// <summary>
        /// 行動済フラグ
        /// </summary>
        public bool isActionFlag { get { return _isActionFlag; } set { _isActionFlag = value; } }

        /// <summary>
        /// 場所
        /// </summary>
        public CardLocate locate { get { return _locate; } set { _locate = value; } }

        /// <summary>
        /// 属性色を返却
        /// </summary>
        public Color GetElementColor()
        {
            // Indexes the light palette by element number, so _element must be 0 to 6, the seven
            // palette entries.
            return BattleConst.ELEMENT_COLOR_LIGHT[_element];
        }

        /// <summary>
        /// レアリティを返却
        /// </summary>
        public int GetRarity()
        {
            return _rarity;
        }

        /// <summary>
        /// コストを返却
        /// </summary>
        public int GetCost()
        {
            return _cost;
        }

        /// <summary>
        /// 攻撃力を返却
        /// </summary>
        public int GetPower()
        {
            return _power;
        }

        /// <summary>
        /// 属性を返却
        /// </summary>
        public int GetElement()
        {
            return _element;
        }
    }
}
