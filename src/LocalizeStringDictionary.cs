/*
 * ScriptableObject asset holding one language's key-to-string table plus the language it belongs
 * to. GetString returns the stored text for a key, or an empty string for unknown keys, so callers
 * cannot tell a missing key from an empty entry.
 */
using UnityEngine;

///
/// 言語のローカライズ文字列を扱うデータ一覧
/// データベースから検索せず内部参照する為に定義
///
[CreateAssetMenu(menuName = "ScriptableObject/LocalizeStringDictionary", fileName = "LocalizeStringDictionary")]
public class LocalizeStringDictionary : ScriptableObject
{
    [SerializeField] LangaugeManager.Langauge _langauge;
    [SerializeField] StringStringDictionary _localizationStrings = null;    

    public LangaugeManager.Langauge GetLangauge(){ return _langauge; } 

    public string GetString(string key)
    {
        if (_localizationStrings.ContainsKey(key))
        {
            return _localizationStrings[key];
        }

        return string.Empty;
    }
}
