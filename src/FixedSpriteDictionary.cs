/*
 * ScriptableObject asset holding an int-to-sprite dictionary filled in the inspector. GetSprite
 * returns the sprite for a key, or null when the key is absent.
 */
using UnityEngine;

/// <summary>
/// 固定のスプライトを扱うDictionaryデータ一覧
/// </summary>
[CreateAssetMenu(menuName = "ScriptableObject/FixedSpriteDictionary", fileName = "FixedSpriteDictionary")]
public class FixedSpriteDictionary : ScriptableObject
{
    [SerializeField] IntSpriteDictionary _sprites = null;

    public Sprite GetSprite(int key)
    {
        Sprite value;
        if (_sprites.TryGetValue(key, out value))
        {
            return value;
        }
        else
        {
            return null;
        }
    }
}
