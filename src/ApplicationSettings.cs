using UnityEngine;
using BestHTTP.Caching;

/// <summary>
/// アプリケーションの設定周り
/// </summary>
public class ApplicationSettings : SingletonMonoBehaviour<ApplicationSettings>
{
    public enum ConnectServerType
    {
        TestDev = 0,
        Develop = 2,
        Staging = 5,
        Examination = 7,
        Product = 10,
    }
    /// <summary>
    /// 接続サーバー名を設定する
    /// </summary>
    public ConnectServerType ConnectServer = ConnectServerType.Develop;

#if !NO_GPGS
    private static bool _isInitialized = false;

    private void Awake()
    {
        if (!_isInitialized)
        {
            _isInitialized = true;
            HTTPCacheService.BeginMaintainence(new HTTPCacheMaintananceParams(System.TimeSpan.FromDays(365), 1024UL * 1024 * 1024 * 300));
        }
    }
#endif

    private void Start()
    {
        //D&Dの距離指定１
        UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = 50;
    }
}
