/*
 * Shows a summoned card's cost as text; SetCost stores the number and writes its decimal form.
 */
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// 召喚カードコストの描画
    /// </summary>
    public class StatusSummonCost : MonoBehaviour
    {
        [SerializeField] private TMPro.TextMeshPro _text;
        private int _cost;

        public void SetCost(int cost)
        {
            _cost = cost;
            _text.text = "" + cost;
        }
    }
}
