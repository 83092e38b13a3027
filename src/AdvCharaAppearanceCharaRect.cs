using System;
using UnityEngine;

/// <summary>
/// アドベンチャーパートの立ち絵演出開始位置データ
/// </summary>
[System.Serializable]
public class AdvCharaAppearanceCharaRect
{
    /// <summary>
    /// 立ち絵RectTransform
    /// </summary>
    public RectTransform chara;

    /// <summary>
    /// シャドウRectTransform
    /// </summary>
    public RectTransform shadow;
}
