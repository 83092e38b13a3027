/*
 * Fills the battle detail panel for one card. It shows current cost and power against the master
 * values, up to two distinct skill timing texts, and status icons that open a description when
 * tapped. Start wires the icon buttons and creates the description array that SetStatus fills, so
 * SetInformation with effects must run after Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    public class BattleCardItemDetail : MonoBehaviour
    {
        [SerializeField] private Text currentCost = default;
        [SerializeField] private Text currentPower = default;
        [SerializeField] private Text timing1 = default;
        [SerializeField] private Text timing2 = default;
        [SerializeField] private Button[] statusIcons = default;
        [SerializeField] private StatusDescription statusDescription = default;

        private string[] statusDescriptions = default;

        private void Start()
        {
            for (var i = 0; i < statusIcons.Length; i++)
            {
                // A copy of the loop variable, so each handler keeps its own index.
                var index = i;
                statusIcons[i].OnClickAsObservable().Subscribe(_ =>
                {
                    OnClickStatusIcon(index);
                }).AddTo(this);
            }

            // Runs parallel to statusIcons; slot i holds the text opened by icon i.
            statusDescriptions = new string[statusIcons.Length];
        }

        private void OnClickStatusIcon(int index)
        {
            statusDescription.Open(statusIcons[index].image, statusDescriptions[index]);
        }

        /// <summary>
        /// 表示情報セット
        /// </summary>
        public void SetInformation(BattleCardItem card)
        {
            SetCurrentCost(card);
            SetCurrentPower(card);
            SetTimingDescription(card.GetMasterCard());
            SetStatus(card.Effects);
        }

        /// <summary>
        /// 現在のコスト情報を表示
        /// </summary>
        private void SetCurrentCost(BattleCardItem card)
        {
            var current = card.GetCost();
            var origin = card.GetMasterCard().Cost;
            // A raised cost is shown in red and a lowered one in lime; power below uses the
            // opposite colours.
            currentCost.text = GetCurrentText("現コスト　{0}", "現コスト　<color=red>{0}(+{1})</color>", "現コスト　<color=lime>{0}(-{1})</color>", current, origin);
        }

        /// <summary>
        /// 現在の攻撃力情報を表示
        /// </summary>
        private void SetCurrentPower(BattleCardItem card)
        {
            var current = card.GetPower();
            var origin = card.GetMasterCard().Power;
            currentPower.text = GetCurrentText("現攻撃力　{0}", "現攻撃力　<color=lime>{0}(+{1})</color>", "現攻撃力　<color=red>{0}(-{1})</color>", current, origin);
        }

        private static string GetCurrentText(string format, string addFormat, string subFormat, int current, int origin)
        {
            // Example: current 5 and origin 3 give diff 2 and "5(+2)"; current 1 and origin 3 give
            // diff -2 and "1(-2)", with Abs removing the sign.
            var diff = current - origin;

            if (diff == 0)
            {
                return string.Format(format, current);
            }

            if (diff > 0)
            {
                return string.Format(addFormat, current, Mathf.Abs(diff));
            }
            else
            {
                return string.Format(subFormat, current, Mathf.Abs(diff));
            }
        }

        /// <summary>
        /// タイミング説明文
        /// </summary>
        private void SetTimingDescription(MasterCardModel masterCard)
        {
            var list = new List<string>();

            var attackSkill = masterCard.GetMasterAttackSkill();

            if (attackSkill != null && !string.IsNullOrEmpty(attackSkill.TimingDescription))
            {
                list.Add(attackSkill.TimingDescription);
            }

            var triggerSkill = masterCard.GetMasterTriggerSkill();

            if (triggerSkill != null && !string.IsNullOrEmpty(triggerSkill.TimingDescription))
            {
                list.Add(triggerSkill.TimingDescription);
            }

            // Identical texts from the attack and trigger skills are merged, so the same timing is
            // not shown twice in the two slots.
            list = list.Distinct().ToList();

            timing1.text = list.Count > 0 ? list[0] : string.Empty;
            timing2.text = list.Count > 1 ? list[1] : string.Empty;
        }

        /// <summary>
        /// ステータス情報
        /// </summary>
        private void SetStatus(List<string> effects)
        {
            // ステータスデータセット
            foreach (var statusIcon in statusIcons)
            {
                // Every icon is hidden first, so icons left over from a previously shown card
                // disappear even when effects is null.
                statusIcon.gameObject.SetActive(false);
            }

            if (effects == null) { return; }

            // Fills only the smaller of the icon count and the effect count; extra effects are
            // ignored.
            for (var i = 0; i < statusIcons.Length && i < effects.Count; i++)
            {
                // Each entry reads "iconPath:description": the text before the first colon picks
                // the sprite and the second segment becomes the description, so anything after a
                // second colon is dropped.
                var effectImgPath = effects[i].Split(':')[0];
                var description = effects[i].Split(':')[1];
                statusIcons[i].image.sprite = BattleResources.Instance.GetStatusIconSprite(effectImgPath);
                statusDescriptions[i] = description;
                statusIcons[i].gameObject.SetActive(true);
            }
        }
    }
}
