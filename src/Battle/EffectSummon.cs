/*
 * Drives a summon-circle effect. OnEffect shows it and tints both circles and the particle start
 * colour with an element colour. The select calls set the Animator's isSelect flag only while the
 * object is active.
 */
using UnityEngine;

namespace Battle {
  public class EffectSummon : MonoBehaviour {
    [SerializeField] private SpriteRenderer circle1;
    [SerializeField] private SpriteRenderer circle2;
    [SerializeField] private ParticleSystem particle;

    private Animator _animator;

    /// <summary>
    /// Looked up on first use and cached. Unity's null check fetches it again if the cached
    /// component has been destroyed.
    /// </summary>
    public Animator animator {
      get {
        if (!_animator) {
          _animator = this.gameObject.GetComponent<Animator>();
        }

        return _animator;
      }
    }

    /// <summary>
    /// The effect starts hidden until OnEffect is called.
    /// </summary>
    private void Start() {
      OffEffect();
    }

    public void OnEffect(Color elementColor) {
      gameObject.SetActive(true);

      circle1.color = elementColor;
      circle2.color = elementColor;
      var main = particle.main;
      main.startColor = elementColor;
      animator.SetBool("isSelect", false);
    }

    public void OffEffect() {
      if (gameObject.activeSelf) {
        animator.SetBool("isSelect", false);
        gameObject.SetActive(false);
      }
    }

    public void OnSelect() {
      if (gameObject.activeSelf) {
        animator.SetBool("isSelect", true);
      }
    }

    public void OffSelect() {
      if (gameObject.activeSelf) {
        animator.SetBool("isSelect", false);
      }
    }
  }
}
