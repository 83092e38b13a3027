/*
 * Shows a combatant's hit points as "current/max" text and as a mask that slides sideways over a
 * bar, tweening both when the value changes. Set stores the value and maximum and redraws at once.
 * Heal and Damage both go through Change, which tweens an integer from the old value to the new
 * one, each clamped at zero, and redraws on every tween step. BarUpdate uses maskTrans and defPos,
 * which are captured in Start, so a redraw before Start has run has no mask to move.
 */
using DG.Tweening;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// HPの描画
	/// </summary>
	public class StatusHp : MonoBehaviour {
        private const float ChangeAnimationSeconds = 0.5f;
        private const float BarAnimationSeconds = 0.2f;
        /// <summary>
        /// World-space distance the mask moves between full and empty HP: at ratio 0 the offset is
        /// the whole 2.04.
        /// </summary>
        private const float BarWidth = 2.04f;

        [SerializeField] private  bool isSelf;
        [SerializeField] private  TMPro.TextMeshPro hpText;
        [SerializeField] private  GameObject hpBarMask;

        public  int Value { get; private set; }

        private Transform trans;
        private Transform maskTrans;
        private Vector3 defPos;
        private int max;

	  	  
        void Start() {
            trans = transform;
            maskTrans = hpBarMask.transform;
            defPos = maskTrans.position;
          
		}

        void Update() {
            // Every frame the mask's z is matched to this object's z, while x is left to the
            // DOMoveX tween.
            maskTrans.position = new Vector3(maskTrans.position.x, maskTrans.position.y, trans.position.z);
        }

        public void Set(int value, int max)
        {
            Value = value;
            this.max = max;
            DrawUpdate(Value);
        }

        public  void Heal(int value)
        {
            Change(Value + value);
        }

        public  void Damage(int value)
        {
            Change(Value - value);
        }

        private void Change(int value) {
            if (isSelf) {
                // The BGM hook gets the old and new HP here, before Value is overwritten further
                // down.
                BattleBGM.BGMChangeByHP(Value, value);
            }

          // Both ends of the tween are clamped at zero, so the text and bar never show negative HP
          // even though Value itself can drop below zero.
          var displayHP = Value > 0 ? Value : 0;
          DOTween.To(() => displayHP, x => displayHP = x, (value > 0 ? value : 0), ChangeAnimationSeconds)
                .OnUpdate(() => { DrawUpdate(displayHP); });
          // Value is set at once rather than when the tween ends, so a second Heal or Damage
          // during the animation adds to or subtracts from the new logical value.
          this.Value = value;
        }

	    private void DrawUpdate(int value)
	    {
	        TextUpdate(value);
	        BarUpdate(value);
	    }

	    private void TextUpdate(int value)
	    {
	        hpText.text = value + "/" + max;
	    }

	    private void BarUpdate(int value)
	    {
	        var barRatio = ((float)value) / max;
            // Overheal is capped so the mask never moves past its full-HP position.
            if(barRatio > 1) barRatio = 1;
	        var barPosOffset = (BarWidth * (1 - barRatio));
            // The offset's sign follows which side of zero the bar starts on. For example, 15/30
            // gives ratio 0.5 and offset 1.02, and with defPos.x of -3 the mask tweens to -4.02.
            barPosOffset = defPos.x < 0 ? -(barPosOffset) : barPosOffset;
	        maskTrans.DOMoveX(defPos.x + barPosOffset, BarAnimationSeconds);
	    }
	}
}
