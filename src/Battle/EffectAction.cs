/*
 * Exposes, read-only, the inspector settings that Effect uses to place, orient, chain and voice
 * one battle effect prefab.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 戦闘エフェクト
/// </summary>
namespace Battle {
  public class EffectAction : MonoBehaviour {
    [SerializeField] private ParticleSystem particle;
    /// <summary>
    /// Effect reads true as: spawn at the acting position and, if directional, face the target.
    /// </summary>
    [SerializeField] private bool isSelf;
    [SerializeField] private bool isDirectional;
    [SerializeField] private EffectAction linkEffectPrefab;
    [SerializeField] private string soundEffect;

    public ParticleSystem Particle {
      get { return particle; }
    }

    public bool IsSelf {
      get { return isSelf; }
    }

    public bool IsDirectional {
      get { return isDirectional; }
    }

    public EffectAction LinkEffectPrefab {
      get { return linkEffectPrefab; }
    }

    public string SoundEffect {
      get { return soundEffect; }
    }
  }
}
