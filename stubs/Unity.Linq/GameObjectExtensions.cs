// Stand-in for Unity.Linq (LINQ to GameObject), which is not available here: traverses and edits the engine stand-in's Transform tree.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Linq
{
    public enum TransformCloneType { KeepOriginal, FollowParent, Origin, DoNothing }

    public static class GameObjectExtensions
    {
        public static IEnumerable<GameObject> Children(this GameObject origin)
        {
            var transform = origin.transform;
            for (int i = 0; i < transform.childCount; i++)
                yield return transform.GetChild(i).gameObject;
        }

        public static IEnumerable<GameObject> Descendants(this GameObject origin)
        {
            foreach (var child in origin.Children().ToArray())
            {
                yield return child;
                foreach (var grandChild in child.Descendants())
                    yield return grandChild;
            }
        }

        public static GameObject Add(this GameObject parent, GameObject childOriginal, TransformCloneType cloneType = TransformCloneType.KeepOriginal, bool? setActive = null)
        {
            var child = Object.Instantiate(childOriginal);
            Place(parent, childOriginal, child, cloneType, setActive);
            return child;
        }

        public static GameObject AddFirst(this GameObject parent, GameObject childOriginal, TransformCloneType cloneType = TransformCloneType.KeepOriginal, bool? setActive = null)
        {
            var child = parent.Add(childOriginal, cloneType, setActive);
            child.transform.SetAsFirstSibling();
            return child;
        }

        static void Place(GameObject parent, GameObject original, GameObject child, TransformCloneType cloneType, bool? setActive)
        {
            var t = child.transform;
            var parentTransform = parent.transform;
            t.SetParent(parentTransform, false);
            switch (cloneType)
            {
                case TransformCloneType.KeepOriginal:
                    var o = original.transform;
                    t.localPosition = o.localPosition;
                    t.localRotation = o.localRotation;
                    t.localScale = o.localScale;
                    break;
                case TransformCloneType.FollowParent:
                    t.localPosition = parentTransform.localPosition;
                    t.localRotation = parentTransform.localRotation;
                    t.localScale = parentTransform.localScale;
                    break;
                case TransformCloneType.Origin:
                    t.localPosition = Vector3.zero;
                    t.localRotation = Quaternion.identity;
                    t.localScale = Vector3.one;
                    break;
            }
            if (setActive != null) child.SetActive(setActive.Value);
        }

        public static void Destroy(this GameObject self, bool useDestroyImmediate = false, bool detachParent = false)
        {
            if (self == null) return;
            if (detachParent) self.transform.SetParent(null);
            if (useDestroyImmediate) Object.DestroyImmediate(self);
            else Object.Destroy(self);
        }

        public static void Destroy(this IEnumerable<GameObject> source, bool useDestroyImmediate = false, bool detachParent = false)
        {
            foreach (var item in source.ToArray())
                item.Destroy(useDestroyImmediate, detachParent);
        }
    }
}
