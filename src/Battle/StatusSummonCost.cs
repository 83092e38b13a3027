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

        public void SetCost(int num)
        {
            _cost = num;
            _text.text = "" + num;
        }
    }
}
