/// <summary>
/// Plain fields for a challenge request: track, best time, user id and version. The class is not
/// marked serializable.
/// </summary>
public class SocialChallengeRequestSend
{
    public int trackId;
    public float pbTime;
    public string userID;
    public string version;
}
