/*
 * Displays an energy counter. Every change to Count goes through its setter, which updates the
 * text and the particle emission rate together. Set, Add and Remove change the count.
 * PlayEffectsAndAddCount plays the send-cards effect toward the counter and hands Add to that
 * effect instead of incrementing the count itself.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace Battle
{
    public class StatusEnergy : MonoBehaviour
    {
        [SerializeField]
        private Effect effect = default;

        [SerializeField]
        private bool isSelf = default;

        [SerializeField]
        private TextMeshPro eneryText = default;

        [SerializeField]
        private ParticleSystem particle = default;

        [SerializeField]
        private GameObject energyObject = default;

        private int count = default;
        public int Count
        {
            get => count;
            private set
            {
                count = value;
                eneryText.text = value.ToString();
                var em = particle.emission;
                // The rate is 2 per count plus 2, so a count of 0 gives 2 and a count of 3 gives
                // 8. There is no clamp, so Remove at 0 gives a count of -1 and a rate of 0.
                em.rateOverTime = value * 2 + 2;
            }
        }

        public void Set(int value)
        {
            Count = value;
        }

        public void Add()
        {
            Count++;
        }

        public void Remove()
        {
            Count--;
        }

        public Vector3 GetPosition()
        {
            return energyObject.transform.position;
        }

        public float GetEnergyZ()
        {
            return GetPosition().z;
        }

        public IEnumerator PlayEffectsAndAddCount(Vector3 effectStartPosition)
        {
            // The effect ends half a unit above the energy object.
            var effectEndPosition = GetPosition() + new Vector3(0, 0.5f, 0);
            yield return effect.PlaySendCardsEffectCoroutine(effectStartPosition, effectEndPosition, Add);
        }
    }
}
