/*
 * Stand-in for the ad network SDK's (ironSource's) small types: the error and placement objects
 * that its callbacks carry, the banner size and the ad unit names given to init.
 */
public class IronSourceError
{
    private readonly int m_code;
    private readonly string m_description;

    public IronSourceError(int errorCode, string errorDescription)
    {
        m_code = errorCode;
        m_description = errorDescription;
    }

    public int getErrorCode()
    {
        return m_code;
    }

    public string getDescription()
    {
        return m_description;
    }
}

public class IronSourcePlacement
{
    private readonly string m_placementName;
    private readonly string m_rewardName;
    private readonly int m_rewardAmount;

    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
    {
        m_placementName = placementName;
        m_rewardName = rewardName;
        m_rewardAmount = rewardAmount;
    }

    public string getPlacementName()
    {
        return m_placementName;
    }

    public string getRewardName()
    {
        return m_rewardName;
    }

    public int getRewardAmount()
    {
        return m_rewardAmount;
    }
}

public class IronSourceBannerSize
{
    /// <summary>
    /// Only the BANNER size exists in this stub, and its constructor is private, so no custom size
    /// can be made; the SDK's class also offers LARGE, RECTANGLE and SMART.
    /// </summary>
    public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize("BANNER");

    private readonly string m_description;

    private IronSourceBannerSize(string description)
    {
        m_description = description;
    }

    public string getDescription()
    {
        return m_description;
    }
}

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
    public const string BANNER = "banner";
}
