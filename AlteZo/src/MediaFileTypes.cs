namespace AlteZo
{
    /// <summary>
    /// Container written by extractMediaClip and setMediaConsumer. The code names no value.
    /// </summary>
    public enum MediaFileType
    {
    }

    /// <summary>
    /// Image format written by extractCurrentFrame. The code names no value.
    /// </summary>
    public enum SnapShotFileType
    {
    }
}
