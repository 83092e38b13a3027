/*
 * Builds an InputInfo for the current mouse position, collecting the objects under it from both a
 * 2D UI layer and the 3D scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Battle.Input {
    public class InputInfoFactory : MonoBehaviour {
        [SerializeField]
        private Camera camera2d;

        [SerializeField]
        private Camera camera3d;

        [SerializeField]
        private float screenPointZ;

        public InputInfo Create() {
            var screenPoint = GetScreenPoint();
            var selectedObjects = GetSelectedObjects(screenPoint);
            var inputInfo = new InputInfo(screenPoint, selectedObjects);

            return inputInfo;
        }

        private Vector3 GetScreenPoint() {
            var originPoint = UnityEngine.Input.mousePosition;
            // Clamping keeps the point inside the screen; for example, x = -15 becomes 0. z is
            // fixed to screenPointZ, which the 2D camera uses as depth in ScreenToWorldPoint.
            var point = new Vector3(Mathf.Clamp(originPoint.x, 0f, Screen.width), Mathf.Clamp(originPoint.y, 0f, Screen.height), screenPointZ);

            return point;
        }

        /// <summary>
        /// 2D colliders on the BATTLE_FIELD_UI layer come first in the list, followed by at most
        /// one 3D object: the nearest collider hit by the ray. ScreenPointToRay ignores the z
        /// value.
        /// </summary>
        private IEnumerable<GameObject> GetSelectedObjects(Vector3 screenPoint) {
            var worldPoint2d = camera2d.ScreenToWorldPoint(screenPoint);
            var layerMask1 = 1 << LayerMask.NameToLayer(BattleConst.BATTLE_FIELD_UI);
            var fieldUiColliders = Physics2D.OverlapPointAll(worldPoint2d, layerMask1);
            var selectedObjects = fieldUiColliders.Select(x => x.gameObject).ToList();

            var ray3d = camera3d.ScreenPointToRay(screenPoint);
            var hit3d = new RaycastHit();
            if (Physics.Raycast(ray3d, out hit3d)) {
                selectedObjects.Add(hit3d.collider.gameObject);
            }

            return selectedObjects;
        }
    }
}
