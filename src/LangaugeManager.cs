/*
 * Provides a persistent singleton that looks up localized strings in the dictionary whose language
 * matches the serialized default.
 */
using System;
using System.Linq;
using UnityEngine;

public class LangaugeManager : SingletonMonoBehaviour<LangaugeManager>
{
    public enum Langauge
    {
        Japanese,
    }

    [SerializeField]
    private Langauge _defaultLangauge;

    [SerializeField]
    private LocalizeStringDictionary[] _localizeDictionalies;

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(this.gameObject);
    }

    // Use this for initialization
    private void Start()
    {
    }

    private LocalizeStringDictionary GetLocalizeDictionary()
    {
        // Returns the first dictionary whose language equals _defaultLangauge, or null when none
        // does.
        return _localizeDictionalies.FirstOrDefault(x => x.GetLangauge() == _defaultLangauge);
    }

    public string LocalizeText(string key)
    {
        // A null key or no matching dictionary gives an empty string; otherwise each backslash
        // followed by n in the stored text becomes a real line break.
        if (key == null || GetLocalizeDictionary() == null)
        {
            return String.Empty;
        }
        return GetLocalizeDictionary().GetString(key).Replace("\\n", "\n");

    }
}
