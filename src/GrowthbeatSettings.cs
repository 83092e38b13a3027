using UnityEngine;

/// <summary>
/// Applications to start event acquisition Growthbeat
/// </summary>
public class GrowthbeatSettings : MonoBehaviour
{
	private bool tokenSent;

    void Awake()
    {
		// Development builds register with the Development environment and all other builds with
		// Production.
		GrowthPush.GetInstance().
			Initialize("YOUR_GROWTHPUSH_APPLICATION_ID", "YOUR_GROWTHPUSH_CREDENTIAL_ID", (Debug.isDebugBuild ? GrowthPush.Environment.Development : GrowthPush.Environment.Production));
        // The device token is requested at Awake, once per instance of this component.
        GrowthPush.GetInstance().RequestDeviceToken("YOUR_PUSH_SENDER_ID");
    }

    /// <summary>
    /// ゲームループ
    /// </summary>
    void Update()
	{
	}
}
