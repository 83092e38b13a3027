/*
 * Holds fixed app settings and picks server base addresses from ApplicationSettings.ConnectServer.
 * URI and STRAGE_URI switch over the same server types, and TestDev and any unlisted type share
 * one fallback each: the test API base and the old asset base. Asset bases end with a slash and
 * API bases do not, which matters when callers join paths onto them.
 */
using UnityEngine;

public static class Configs
{
    private const string DEVLOP_URL = "http://dev.api.revolve.example";
    private const string STG_URL = "http://stg.api.revolve.example";
    private const string EXM_URL = "http://exm.api.revolve.example";
    private const string PROD_URL = "https://api.revolve.example";
    private const string TESTDEV_URL = "http://testdev.api.revolve.example";
    private const string COCODEV_URL = "http://testdev2.api.revolve.example";
    private const string S3_DEVLOP_URL = "http://dev.asset.revolve.example/";
    private const string S3_STG_URL = "http://stg.asset.revolve.example/";
    private const string S3_EXM_URL = "http://exm.asset.revolve.example/";
    private const string S3_PROD_URL = "https://asset.revolve.example/";
    private const string S3_OLD_URL = "https://old.asset.revolve.example/";

    /// <summary>
    /// Public constants, unlike the private environment bases above, so other code can read them
    /// directly.
    /// </summary>
    public const string LOCAL_URI = "http://localhost";
    /// <summary>
    /// A relative path, resolved by whatever code loads the sound list.
    /// </summary>
    public const string SOUND_JSON_PATH = "Sound/soundlist.json";

    /// <summary>GrowthbeatのCredentialID</summary>
    public const string GROWTHBEAT_CREDENCIAL_ID = "YOUR_GROWTHBEAT_CREDENTIAL_ID";

    /// <summary>GrowthbeatのApplicationID</summary>
    public const string GROWTHBEAT_APPLICATION_ID = "YOUR_GROWTHBEAT_APPLICATION_ID";

    /// <summary>Firebase SenderID</summary>
    public const string FIREBASE_SENDER_ID = "YOUR_FIREBASE_SENDER_ID";
    
    /// <summary>Appsflyer Dev Key</summary>
    public const string APPSFLYER_DEV_KEY = "YOUR_APPSFLYER_DEV_KEY";

    /// <summary>アプリケーションID iOSAPPSTOREに登録したアプリケーションのIDと同じにする。</summary>
    public const string APPSTORE_APP_ID = "0000000000";

    /// <summary>
    /// The market scheme opens the Play Store app directly rather than a web page.
    /// </summary>
    private const string GOOGLE_PLAY_STORE_URL = "market://details?id=com.example.revolve2";
    private const string APP_STORE_URL = "https://itunes.apple.com/jp/app/id0000000000";

    public static string URI
    {
        get
        {
            // The setting is read on every access, so a change to ConnectServer applies from the
            // next read. The ApplicationSettings singleton must exist first.
            switch (SingletonMonoBehaviour<ApplicationSettings>.Instance.ConnectServer)
            {
                case ApplicationSettings.ConnectServerType.Develop: return DEVLOP_URL;
                case ApplicationSettings.ConnectServerType.Staging: return STG_URL;
                case ApplicationSettings.ConnectServerType.Examination: return EXM_URL;
                case ApplicationSettings.ConnectServerType.Product: return PROD_URL;
                case ApplicationSettings.ConnectServerType.TestDev: return TESTDEV_URL;
                // Any server type not listed above falls back to the test API base.
                default: return TESTDEV_URL;
            }
        }
    }

    // 接続サーバーにあわせて静的アセットのURIを返す
    public static string STRAGE_URI
    {
        get
        {
            switch (SingletonMonoBehaviour<ApplicationSettings>.Instance.ConnectServer)
            {
                case ApplicationSettings.ConnectServerType.Develop: return S3_DEVLOP_URL;
                case ApplicationSettings.ConnectServerType.Staging: return S3_STG_URL;
                case ApplicationSettings.ConnectServerType.Examination: return S3_EXM_URL;
                case ApplicationSettings.ConnectServerType.Product: return S3_PROD_URL;
                case ApplicationSettings.ConnectServerType.TestDev: return S3_OLD_URL;
                // TestDev and unknown types use the old asset base, not a test-specific one.
                default: return S3_OLD_URL;
            }
        }
    }

    // 端末が画面下部にバーがあるかどうか
    // iPhoneXは画面下部にバーが設置される
    public static bool IS_IPHONEX
    {
        get
        {
            // This returns false on every device, so layouts never reserve space for the bottom
            // bar.
            return false;			// 今はバーを出さないのでFalseに固定
        }
    }

    // ストアURLの取得
    public static string GetStoreUrl
    {
        get
        {
            // The Play Store address is returned whatever the runtime platform.
            return GOOGLE_PLAY_STORE_URL;
        }
    }
}
