// Stand-in for Unity UI Extensions' HorizontalScrollSnap (UnityEngine.UI.Extensions), which is not available here:
// it keeps its pages (the children of the scroll content) in a list and lays them out one page width apart; no rendering.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public GameObject Pagination;

        protected int _screens = 1;

        readonly List<GameObject> _children = new List<GameObject>();
        bool _collected;

        public GameObject[] ChildObjects
        {
            get
            {
                Collect();
                return _children.ToArray();
            }
        }

        Transform Container
        {
            get
            {
                var scroll = GetComponent<ScrollRect>();
                return scroll != null && scroll.content != null ? (Transform)scroll.content : transform;
            }
        }

        protected virtual void Start()
        {
            Collect();
        }

        void Collect()
        {
            if (_collected) return;
            _collected = true;
            _children.Clear();
            var container = Container;
            for (int i = 0; i < container.childCount; i++) _children.Add(container.GetChild(i).gameObject);
            Distribute();
        }

        /// <summary>
        /// Pages sit one panel width apart with no spacing, dragging or snapping, and Pagination is
        /// never updated.
        /// </summary>
        void Distribute()
        {
            _children.RemoveAll(c => c == null);
            _screens = _children.Count;
            var width = ((RectTransform)transform).rect.width;
            for (int i = 0; i < _children.Count; i++)
                ((RectTransform)_children[i].transform).anchoredPosition = new Vector2(i * width, 0);
        }

        public void AddChild(GameObject go)
        {
            Collect();
            go.transform.SetParent(Container, false);
            _children.Add(go);
            Distribute();
        }

        /// <summary>
        /// Destroys the pages it detaches, whereas the UI Extensions version hands them back
        /// through an out array without destroying them.
        /// </summary>
        public void RemoveAllChildren()
        {
            Collect();
            foreach (var child in _children)
            {
                if (child == null) continue;
                child.transform.SetParent(null, false);
                Destroy(child);
            }
            _children.Clear();
            Distribute();
        }
    }
}
