/*
 * Shows a summoned card's current attack power and tints the text green when it is above base
 * power, red when below and white when equal. Set and Change do the same work: they store both
 * numbers and redraw.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    /// <summary>
    /// 召喚カード攻撃力の描画
    /// </summary>
    public class StatusSummonPower : MonoBehaviour
    {
        /// <summary>
        /// With zero duration, each DOColor call applies its color with no visible fade.
        /// </summary>
        private const float ColorChangeSeconds = 0;
        [SerializeField] TMPro.TextMeshPro _text;

        int basePower;
        int currentPower;

        readonly Color defaultColor = new Color(1f, 1f, 1f);
        readonly Color powerUpColor = new Color(0f, 1f, 0f);
        readonly Color powerDownColor = new Color(1f, 0f, 0f);

        public void Set(int basePower, int currentPower)
        {
            this.basePower = basePower;
            this.currentPower = currentPower;
            UpdateText();
        }

        public void Change(int basePower, int currentPower)
        {
            this.basePower = basePower;
            this.currentPower = currentPower;
            UpdateText();
        }

        void UpdateText()
        {
            _text.text = currentPower.ToString();
            // For example, base 3 and current 5 turns the text green, and base 3 and current 3
            // turns it back to white.
            if (basePower < currentPower)
            {
                // 攻撃力がアップ
                _text.DOColor(powerUpColor, ColorChangeSeconds);
            }
            else if (basePower > currentPower)
            {
                // 攻撃力がダウン
                _text.DOColor(powerDownColor, ColorChangeSeconds);
            }
            else
            {
                // 初期色
                _text.DOColor(defaultColor, ColorChangeSeconds);
            }
        }
    }
}
