// Stand-in for the Growthbeat GrowthPush SDK, which is not available here: a plain stand-in with no push service behind it;
// it keeps what it was given so callers can read it back.
public class GrowthPush
{
    public enum Environment
    {
        Unknown,
        Development,
        Production,
    }

    static readonly GrowthPush _instance = new GrowthPush();

    public static GrowthPush GetInstance()
    {
        return _instance;
    }

    public string ApplicationId { get; private set; }
    public string CredentialId { get; private set; }
    public Environment environment { get; private set; }
    public bool IsInitialized { get; private set; }
    public string SenderId { get; private set; }

    public void Initialize(string applicationId, string credentialId, Environment environment)
    {
        ApplicationId = applicationId;
        CredentialId = credentialId;
        this.environment = environment;
        IsInitialized = true;
    }

    public void RequestDeviceToken(string senderId)
    {
        SenderId = senderId;
    }
}
