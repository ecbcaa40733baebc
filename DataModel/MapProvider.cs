namespace DataModel
{
    /// <summary>
    /// The imagery that a project's maps show.
    /// </summary>
    public enum MapProvider
    {
        GOOGLE_HYBRID,
        BING,
        YAHOO,
        OPEN_STREET_MAP_QUEST,
        NEAR,
        OVI,
        WIKI_MAPIA
    }
}
