/// <summary>
/// Lists two music kinds with None first, so a default MusicTypes value is None.
/// </summary>
public enum MusicTypes
{
    None,
    Main
}
