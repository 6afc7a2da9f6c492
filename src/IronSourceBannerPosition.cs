/// <summary>
/// Banner placement choice, top or bottom, with values starting at 1.
/// </summary>
public enum IronSourceBannerPosition
{
    TOP = 1,
    BOTTOM = 2
}
