/*
 * Plays a two-stage in/end particle effect and then destroys its own GameObject. Awake
 * instantiates both prefabs as children, with only the in object active. Play starts OnPlay and
 * hands control back after endParticleWaitSeconds while OnPlay keeps running.
 */
using System.Collections;
using UnityEngine;

namespace Battle
{
    public class BattleInEffect : MonoBehaviour
    {
        [SerializeField] GameObject inPrefab;
        [SerializeField] GameObject endPrefab;

        GameObject inObject;
        GameObject endObject;

        [SerializeField] float inParticleWaitSeconds = 1.0f;
        [SerializeField] float endParticleWaitSeconds = 1.0f;

        void Awake()
        {
            inObject = Instantiate(inPrefab, transform);
            inObject.SetActive(true);

            endObject = Instantiate(endPrefab, transform);
            endObject.SetActive(false);
        }

        /// <summary>
        /// 再生
        /// </summary>
        public IEnumerator Play()
        {
            // OnPlay runs as its own coroutine, so with the default 1.0 seconds the caller resumes
            // after 1 s even if the end particles still play; OnPlay ends by destroying this
            // object, so each instance plays once.
            StartCoroutine(OnPlay());
            yield return new WaitForSeconds(endParticleWaitSeconds);
        }

        public IEnumerator OnPlay()
        {
            // The end object's ParticleSystem is looked up once it is active, as
            // GetComponentInChildren skips inactive children by default.
            endObject.SetActive(true);
            var endParticle = GetParticle(endObject);

            yield return new WaitForSeconds(inParticleWaitSeconds);

            inObject.SetActive(false);

            // IsAlive(true) also counts child particle systems.
            yield return new WaitWhile(() => endParticle.IsAlive(true));
            endObject.SetActive(false);

            yield return null;

            Destroy(gameObject);
        }

        public ParticleSystem GetParticle(GameObject obj)
        {
            return obj.GetComponentInChildren<ParticleSystem>();
        }
    }
}
