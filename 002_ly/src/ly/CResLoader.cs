namespace ly
{
    /// <summary>
    /// Folders of the resources that the actors load by path.
    /// </summary>
    public static class CResLoader
    {
        public const string ModelFolder = "base/models/";
    }
}
