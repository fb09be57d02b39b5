/// <summary>
/// Exposes the bundle version as a fixed string for other code.
/// </summary>
public static class CurrentBundleVersion
{
    public static readonly string version = "1.1";
}
