/*
 * Each frame this object is pointed at the battle field camera, then turned 180 degrees about its
 * local Y axis so that its forward axis faces away from the camera.
 */
using UnityEngine;

namespace Battle
{
    public class BillBoard : MonoBehaviour
    {
        private Transform trans;

        private void Update()
        {
            if (!trans)
            {
                trans = base.gameObject.transform;
            }
            trans.LookAt(BattleManager.Instance.FieldCamera.transform.position);
            trans.Rotate(new Vector3(0f, -180f, 0f));
        }
    }
}
