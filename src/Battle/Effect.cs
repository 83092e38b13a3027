/*
 * Plays battle visuals: target lines, damage and heal numbers, prefab-driven battle effects,
 * standalone particles and a card-flight effect. Each public Play method starts a coroutine on
 * this component. The coroutine creates an instance through BattleResources, waits until its
 * particle system is no longer alive, then destroys it. The field-id overloads resolve a position
 * through FieldManager, and they log an error and stop when the field is unknown. The card-flight
 * coroutine can also be yielded directly, as the deck does, so the caller resumes after its
 * callback has run.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Battle {
  public class Effect : MonoBehaviour {
    /// <summary> ぶっ飛んでいくカードの軌跡 </summary>
    [SerializeField] private TrailLine trailLine;

    /// <summary> ダメージ表示 </summary>
    [SerializeField] private DamageNumber damageNumber;

    /// <summary> 回復表示 </summary>
    [SerializeField] private DamageNumber healNumber;

    private void Start() {
      damageNumber.gameObject.SetActive(false);
      healNumber.gameObject.SetActive(false);
    }

    public void DrawTargetLineEffect(FieldController self, FieldController target) {
      trailLine.DrawTargetLine(self, target);
    }

    public void DrawTargetLineEffect(BattleSummon self, FieldController target) {
      trailLine.DrawTargetLine(self, target);
    }

    /// <summary>
    /// ダメージ数エフェクトの再生
    /// </summary>
    /// <param name="value">ダメージ量</param>
    /// <param name="pos">再生位置</param>
    public void PlayDamageNumberEffect(int value, Vector3 pos) {
      damageNumber.SetDamage(value, pos);
    }

    /// <summary>
    /// スキル効果量エフェクトの再生
    /// </summary>
    /// <param name="value">回復量</param>
    /// <param name="pos">再生位置</param>
    public void PlayHealNumberEffect(int value, Vector3 pos) {
      // Heal amounts use the same DamageNumber type and SetDamage call, but on a separate
      // instance.
      healNumber.SetDamage(value, pos);
    }

    public void PlayBattleEffect(int effectId, Vector3 self, Vector3 target) {
      StartCoroutine(PlayBattleEffectCoroutine(effectId, self, target));
    }

    public void PlayBattleEffect(int effectId, Vector3 position) {
      StartCoroutine(PlayBattleEffectCoroutine(effectId, position));
    }

    public void PlayBattleEffect(int effectId, int fieldId) {
      var field = FieldManager.Instance.GetField(fieldId);
      if (field == null) {
        Debug.LogError("field is null. fieldId: " + fieldId);
        return;
      }

      PlayBattleEffect(effectId, field.trans.position);
    }

    public void PlayParticle(int particleId, Vector3 position) {
      StartCoroutine(PlayParticleCoroutine(particleId, position));
    }

    public void PlayParticle(int particleId, int fieldId) {
      var field = FieldManager.Instance.GetField(fieldId);
      if (field == null) {
        Debug.LogError("field is null. fieldId: " + fieldId);
        return;
      }

      PlayParticle(particleId, field.trans.position);
    }

    public void PlaySendCardsEffect(Vector3 startPosition, Vector3 endPosition, Action callback) {
      StartCoroutine(PlaySendCardsEffectCoroutine(startPosition, endPosition, callback));
    }

    /// <summary>
    /// IsSelf decides which endpoint the effect spawns at, and a directional effect faces the other
    /// endpoint. Any linked effect spawns at that other endpoint on its own coroutine. It is
    /// started even when this effect has no particle and is destroyed at once.
    /// </summary>
    private IEnumerator PlayBattleEffectCoroutine(int effectId, Vector3 self, Vector3 target) {
      var effect = BattleResources.Instance.CreateBattleEffect(effectId);
      if (effect == null) {
        yield break;
      }

      effect.transform.position = effect.IsSelf ? self : target;
      if (effect.IsDirectional) {
        effect.transform.LookAt(effect.IsSelf ? target : self);
      }

      if (effect.LinkEffectPrefab != null) {
        StartCoroutine(CreateLinkEffect(
          effect.LinkEffectPrefab,
          effect.IsSelf ? target : self));
      }

      if (effect.Particle == null) {
        Destroy(effect.gameObject);
        yield break;
      }

      // The sound plays only for effects that have a particle system to wait on.
      if (!string.IsNullOrEmpty(effect.SoundEffect)) {
        SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe(effect.SoundEffect);
      }

      // IsAlive(true) includes child systems, so the object stays until every nested particle has
      // finished.
      yield return new WaitWhile(() => effect.Particle.IsAlive(true));

      Destroy(effect.gameObject);
    }

    private IEnumerator PlayBattleEffectCoroutine(int effectId, Vector3 position) {
      // Both endpoints are the same point, so the effect and any linked effect spawn there
      // whatever IsSelf says.
      yield return PlayBattleEffectCoroutine(effectId, position, position);
    }

    private IEnumerator CreateLinkEffect(EffectAction linkEffectPrefab, Vector3 position) {
      var effect = BattleResources.Instance.CreateBattleEffect(linkEffectPrefab);
      if (effect == null) {
        yield break;
      }

      effect.transform.position = position;
      if (effect.Particle == null) {
        Destroy(effect.gameObject);
        yield break;
      }

      yield return new WaitWhile(() => effect.Particle.IsAlive(true));
      Destroy(effect.gameObject);
    }

    /// <summary>
    /// Unlike battle effects, the particle is positioned by CreateParticle itself, and no sound is
    /// played.
    /// </summary>
    private static IEnumerator PlayParticleCoroutine(int particleId, Vector3 position) {
      var particle = BattleResources.Instance.CreateParticle(particleId, position);
      if (particle == null) {
        yield break;
      }

      yield return new WaitWhile(() => particle.IsAlive(true));

      Destroy(particle.gameObject);
    }

    public IEnumerator PlaySendCardsEffectCoroutine(Vector3 startPosition, Vector3 endPosition, Action callback) {
      // The particle created with id 998 is the object that travels. Id 999 plays at the end point
      // on arrival.
      var particle = BattleResources.Instance.CreateParticle(998, startPosition);
      if (particle == null) {
        yield break;
      }

      var trans = particle.transform;
      trans.position = startPosition;

      var isFinish = false;
      while (!isFinish) {
        var target = endPosition - trans.position;

        var forwardVector = trans.TransformDirection(Vector3.forward);

        //回転角度算出
        var angle = Vector3.Angle(forwardVector, target);
        // Turning is capped at 720 degrees per second. At 60 fps that is 12 degrees per frame, so
        // with a 90 degree error the slerp moves 12/90 of the way. A remaining angle of 12 or less
        // snaps straight onto the target.
        var rotationAngle = 720 * Time.deltaTime;

        var newRotation = Quaternion.LookRotation(target);
        if (angle <= rotationAngle) {
          trans.rotation = newRotation;
        } else {
          var t = rotationAngle / angle;

          trans.rotation = Quaternion.Slerp(trans.rotation, newRotation, t);
        }

        var speed = 12;

        // It moves 12 units per second along its current heading, so the path curves while it
        // turns. The loop ends once it is within 0.5 units of the end point.
        trans.position += trans.TransformDirection(Vector3.forward) * speed * Time.deltaTime;
        //終着点まで伸びた時
        isFinish = (endPosition - trans.position).magnitude < 0.5f;

        yield return null;
      }

      // The flying particle lingers 0.3 seconds, while the arrival particle and the callback run
      // at once.
      Destroy(particle.gameObject, 0.3f);

      PlayParticle(999, endPosition);

      if (callback != null) {
        callback();
      }
    }
  }
}
