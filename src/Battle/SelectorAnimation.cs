using UnityEngine;

namespace Battle
{
    public class SelectorAnimation : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            // Hidden on the first frame, so it only shows once other code activates it.
            gameObject.SetActive(false);
        }
    }
}
