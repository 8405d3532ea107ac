public enum RoomType
{
    Unknown,
    // The plain path room that LevelGenerator lays and inline structures may replace.
    Default = Unknown,
    None,
    Generated,
    Start,
    Empty,
    Cave,
    Shop,
    Chapel,
    Prison,
    Library,
    Treasury
}
