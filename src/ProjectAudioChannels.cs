/// <summary>
/// Fixed audio channel indices for gun, shotgun and reflect sounds, numbered 3 to 5.
/// </summary>
public static class ProjectAudioChannels
{
    public const int CHANNEL_GUN = 3;
    public const int CHANNEL_SHOTGUN = 4;
    public const int CHANNEL_REFLECT = 5;
}
