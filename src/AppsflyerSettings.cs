/*
 * Sets up the AppsFlyer SDK when the component starts and offers two static helpers that send
 * events. Start registers the key, turns on SDK debug mode only in debug builds, and uses the
 * application identifier as the app ID before init. Purchase and OnTracking both first set the
 * customer user ID to the current player's ID from UserDataRepository, so that repository must be
 * available before either is called.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Appsflyerの設定を行う
/// </summary>
public class AppsflyerSettings : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Appsflyerと連携
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");

        if (Debug.isDebugBuild)
        {
            AppsFlyer.setIsDebug(true);
        }
        AppsFlyer.setAppID(Application.identifier);
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
    }

    /// <summary>
    /// 課金用のイベントを送信する
    /// </summary>
    /// <param name="dicEvent">イベント情報</param>
    public static void Purchase(Dictionary<string, string> dicEvent)
    {
        // カスタマーID登録
        AppsFlyer.setCustomerUserID(SingletonMonoBehaviour<UserDataRepository>.Instance.common.PlayerId);
        // The caller's dictionary is sent unchanged under the fixed purchase event name.
        AppsFlyer.trackRichEvent("af_purchase", dicEvent);
    }

    /// <summary>
    /// イベントを送信
    /// </summary>
    /// <param name="eventType"></param>
    public static void OnTracking(AppsFlyerEventType eventType)
    {
        // カスタマーID登録
        AppsFlyer.setCustomerUserID(SingletonMonoBehaviour<UserDataRepository>.Instance.common.PlayerId);
        var dicEvent = new Dictionary<string, string>();
        var eventName = string.Empty;

        // Each listed tutorial step maps to its own event name and adds af_success "true". For any
        // other enum value the name stays empty and only the content id below is sent.
        switch (eventType)
        {
            case AppsFlyerEventType.Tutorial_Splash:
                eventName = "af_tutorial_splash";
                dicEvent.Add("af_success", "true");
                break;
            case AppsFlyerEventType.Tutorial_Title:
                eventName = "af_tutorial_title";
                dicEvent.Add("af_success", "true");
                break;
            case AppsFlyerEventType.Tutorial_Movie:
                eventName = "af_tutorial_movie";
                dicEvent.Add("af_success", "true");
                break;
            case AppsFlyerEventType.Tutorial_InputName:
                eventName = "af_tutorial_input_name";
                dicEvent.Add("af_success", "true");
                break;
            case AppsFlyerEventType.Tutorial_Story:
                eventName = "af_tutorial_story";
                dicEvent.Add("af_success", "true");
                break;
            case AppsFlyerEventType.Tutorial_Battle:
                eventName = "af_tutorial_battle";
                dicEvent.Add("af_success", "true");
                break;
            case AppsFlyerEventType.Tutorial_FirstDownload:
                eventName = "af_tutorial_first_download";
                dicEvent.Add("af_success", "true");
                break;
            case AppsFlyerEventType.Tutorial_Completion:
                eventName = "af_tutorial_completion";
                dicEvent.Add("af_success", "true");
                break;
        }
        // This entry is added after the switch, so every event from this method carries it.
        dicEvent.Add("af_content_id", "Revolve 2");
        AppsFlyer.trackRichEvent(eventName, dicEvent);
    }
}
