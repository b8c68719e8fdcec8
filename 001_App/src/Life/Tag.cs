namespace Life
{
    /// <summary>
    /// Tags that log entries are filed under.
    /// </summary>
    public static class Tag
    {
        public const string Model = "Model";
        public const string Localization = "Localization";
    }
}
