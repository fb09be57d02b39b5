/// <summary>
/// The banner placements AdMobWrapper shows; each has its own ad unit and position.
/// </summary>
public enum BannerType
{
    MainMenu,
    PauseMenu,
    Store
}
