/// <summary>
/// The interstitial placements AdMobWrapper shows.
/// </summary>
public enum InterstitialType
{
    EndOfRound
}
