/*
 * Stretches the panel's anchors over a rectangle that covers the whole screen, converting its
 * pixel bounds into fractions of the screen size at Start.
 */
using UnityEngine;

/// <summary>
/// 端末の全画面に対応させるスクリプト
/// </summary>
/// <remarks>
/// Canvasの大きさは固定比率でカメラの大きさにあわせます。<br />
/// 幅の広いところ（PC、4S/4他）では、左右に黒い帯が出来ます。<br />
/// Canvas自体は使用画像の幅で作成の方針で製作しています。<br />
/// 起動時の幅と高さを使用して座標を計算し位置を同調させる方法を採用しています。
/// </remarks>
public class SetCanvasBounds : MonoBehaviour
{
    /// <summary>
    /// Canvasオブジェクト（RectTransform）を代入する
    /// </summary>
    public RectTransform canvas;
    /// <summary>
    /// panelオブジェクト（RectTransform）を代入する
    /// </summary>
    /// <remarks>
    /// panelのWidthとHeightは、canvasよりも0.1幅を広く設定する
    /// </remarks>
    public RectTransform panel;

    Rect _rect = new Rect(0.0f, 0.0f, Screen.width, Screen.height);
    Rect lastSafeArea = new Rect(0f, 0f, 0f, 0f);

    /// <summary>
    /// 基準となる矩形を返す
    /// </summary>
    Rect GetSafeArea()
    {
        return _rect;
    }

    /// <summary>
    /// 矩形を与え、オブジェクトの位置調整行う
    /// </summary>
    void ApplySafeArea(Rect area)
    {
        // Dividing the pixel corners by the screen size gives anchor fractions. For example, a
        // 1080x1920 rect at the origin on a 1080x1920 screen gives anchors (0,0) to (1,1), so the
        // panel fills its parent.
        var anchorMin = area.position;
        var anchorMax = area.position + area.size;
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;
        panel.anchorMin = anchorMin;
        panel.anchorMax = anchorMax;

        lastSafeArea = area;
    }

    void Start()
    {
        // 起動時に矩形を作り適用した 
        _rect = new Rect(0.0f, 0.0f, Screen.width, Screen.height);
        // The screen size is read again here so the rect matches the size at Start.
        ApplySafeArea(_rect);
    }
}
