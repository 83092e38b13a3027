/*
 * Gives each MonoBehaviour type T one scene instance. On the first Instance read, that instance is
 * found with FindObjectOfType and cached.
 */
using UnityEngine;

/// <summary>
/// シーンに存在するインスタンスを取得するクラス
/// </summary>
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// ゲームオブジェクト外に存在するインスタンス
    /// </summary>
    private static T _instance;

    /// <summary>
    /// シーンインスタンス
    /// </summary>
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                var type = typeof(T);
                // Logs an error and returns null when no such object exists; a later read searches
                // again.
                _instance = (T) FindObjectOfType(type);

                if (_instance == null)
                {
                    Debug.LogError(type + " をアタッチしているGameObjectはありません");
                }
            }

            return _instance;
        }
    }

    protected virtual void Awake()
    {
        // Any second copy loses its whole GameObject, not just this component.
        if (this != Instance)
        {
            Destroy(this.gameObject);
            return;
        }
    }
}
