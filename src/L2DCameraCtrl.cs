using UnityEngine;

/// <summary>
/// カメラ制御のためクラス
/// </summary>
public class L2DCameraCtrl : SingletonMonoBehaviour<L2DCameraCtrl>
{
    // Live2D専用の上部描画カメラ
    public Transform upperCamera;
    // Live2D専用の影描画カメラ
    public Transform shadowCamera;
}
