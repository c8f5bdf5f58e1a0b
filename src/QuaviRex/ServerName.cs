namespace QuaviRex
{
    /// <summary>
    /// Which server QuaviRex.WebAPI talks to (its serialized setting).
    /// </summary>
    public enum ServerName
    {
        Live,
        Ian,
        George
    }
}
