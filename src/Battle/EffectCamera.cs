/*
 * Copies the field camera's position and rotation onto this object every frame. The subscription
 * ends when either object is destroyed.
 */
using UniRx;
using UnityEngine;

namespace Battle {
  public class EffectCamera : MonoBehaviour {
    [SerializeField] private Transform fieldCamera;

    private void Awake() {
      Observable.EveryUpdate()
       .Subscribe(_ => {
         transform.position = fieldCamera.position;
         transform.rotation = fieldCamera.rotation;
       })
       .AddTo(this)
       .AddTo(fieldCamera);
    }
  }
}
