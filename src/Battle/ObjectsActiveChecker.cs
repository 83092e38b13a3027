/*
 * Reports through IsActive whether any direct child of this object is active. The child list is
 * captured once in Start, and Update recomputes the flag every frame, stopping at the first active
 * child.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    public class ObjectsActiveChecker : MonoBehaviour
    {
        private readonly List<GameObject> children = new List<GameObject>();
        public bool IsActive { get; private set; } = default;

        private void Start()
        {
            // Only children present at Start are captured; children added later are never checked.
            foreach (Transform child in transform)
            {
                children.Add(child.gameObject);
            }
        }

        private void Update()
        {
            IsActive = false;
            foreach (var child in children)
            {
                // activeSelf reads the child's own flag, whatever its ancestors' state.
                if (child.activeSelf)
                {
                    IsActive = true;
                    break;
                }
            }
        }
    }
}
