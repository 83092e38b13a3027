/*
 * Flies a copy of an arrow prefab from an attacker to a target along an arched quadratic Bézier
 * path. The public DrawTargetLine overloads take the start point from a field slot or a summon and
 * pick the end point. DrawLine then starts the LineMove coroutine unless the last target number it
 * recorded matches. LineMove resets that number to 0 when the flight ends, so the same target can
 * be drawn again only after the previous arrow has arrived.
 */
using System.Collections;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// ターゲットへの弓矢
	/// </summary>
	public class TrailLine : MonoBehaviour
    {
        [SerializeField] private GameObject lineBlue;

        /// <summary>
        /// Flight time in seconds; LineMove treats its speed argument as a duration, not a rate.
        /// </summary>
        private readonly float targetLineSpeed = 0.2f;
        private readonly Vector3 playerTargetPosition = new Vector3(-2.75f, 0.0f, -9.0f);
        private readonly Vector3 enemyTargetPosition = new Vector3(4.5f, 0.0f, 9.0f);

        [SerializeField]
        private int _number;

        public IEnumerator LineMove(Vector3 startPoints, Vector3 endPoints, float speed)
		{
			Vector3 pos;

			var line = Instantiate(lineBlue, startPoints, Quaternion.identity);
            // The control point sits halfway along the line and 2 units up, so start (0,0,0) and
            // end (4,0,0) give (2,2,0) and the arrow arcs upward.
            var middlePoints = startPoints + ((endPoints - startPoints) * 0.5f) + new Vector3(0, 2.0f, 0);

            // 有効化
            line.SetActive(true);

			float startTime = 0f;
			line.transform.position = startPoints;

			while (startTime < speed)
			{
				startTime += Time.deltaTime;
				// On the last frame t can pass 1, but Vector3.Lerp clamps t, so the arrow ends
				// exactly at endPoints.
				float t = startTime / speed;
				pos = GetQuadraticPoint(startPoints, middlePoints, endPoints, t);

				line.transform.position = pos;

				yield return null;
			}
            _number = 0;
            // The arrow stays visible for half a second at the target before it is destroyed.
            Destroy(line, 0.5f);
		}

  		public void DrawTargetLine(FieldController self, FieldController target)
  		{
  		    if (self == null || target == null) return;
  		    DrawTargetLine(self.trans.position, target);
  		}

  		public void DrawTargetLine(BattleSummon self, FieldController target)
  		{
  		    if (self == null || target == null) return;
  		    DrawTargetLine(self.transform.position, target);
  		}

  		private void DrawTargetLine(Vector3 self, FieldController target)
  		{
            if(target != null)
            {
                var targetNumber = target.fieldNumber;
                Vector3 startPoints = self;
                // A player-location target uses one of two fixed points, chosen by isSelf, instead
                // of its own transform position.
                Vector3 endPoints = target.GetLocate() == CardLocate.Player ? 
                    target.isSelf ? playerTargetPosition : enemyTargetPosition : target.trans.position;

                DrawLine(targetNumber, startPoints, endPoints, targetLineSpeed);  
            }
  		}

        private void DrawLine(int targetNumber, Vector3 startPoints, Vector3 endPoints, float speed)
        {
            // A stored 0 means no arrow is in flight, so target number 0 is never blocked.
            if (_number != 0 && _number == targetNumber) return;
            _number = targetNumber;

            var startOffset = new Vector3(0, 1.0f, 0);
            var endOffset = new Vector3(0, 1.0f, 0);

            StartCoroutine(LineMove(startPoints + startOffset, endPoints + endOffset, speed));
        }

  		//2次ベジエ曲線でスタートからターゲットへの座標を取得する
  		private Vector3 GetQuadraticPoint(Vector3 p1, Vector3 p2, Vector3 p3, float t)
  		{
  			// This is de Casteljau's construction: it lerps each segment, then lerps between the
  			// two results with the same t.
  			return Vector3.Lerp(Vector3.Lerp(p1, p2, t), Vector3.Lerp(p2, p3, t), t);
  		}
	}
}
