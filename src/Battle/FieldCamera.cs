/*
 * Aims the camera at a target transform every frame and moves both with DOTween. Start records the
 * scene positions as defaults, then jumps to a fixed opening pose. SetDefault tweens back to the
 * recorded positions and Summon tweens to the given ones. Each call first kills running tweens on
 * both transforms, so moves do not stack.
 */
using DG.Tweening;
using UnityEngine;

namespace Battle {
  public class FieldCamera : MonoBehaviour {
    [SerializeField] private Transform target;

    private Vector3 defaultPos;
    private Vector3 fieldCameraPos;

    private void Start() {
      defaultPos = target.position;
      fieldCameraPos = transform.position;
      target.position = new Vector3(0, 5f, 0f);
      transform.position = new Vector3(0, 5, -14.5f);
    }

    private void Update() {
      transform.LookAt(target);
    }

    public void SetDefault(float time = 0.5f, float delay = 0f) {
      target.DOKill();
      target.DOMove(defaultPos, time).SetDelay(delay).SetEase(Ease.OutQuad);

      transform.DOKill();
      transform.DOMove(fieldCameraPos, time).SetDelay(delay).SetEase(Ease.OutQuad);
    }

    public void Summon(Vector3 targetPos, Vector3 cameraPos, float time) {
      target.DOKill();
      target.DOMove(targetPos, time).SetEase(Ease.OutQuad);

      transform.DOKill();
      transform.DOMove(cameraPos, time).SetEase(Ease.OutQuad);
    }
  }
}
