/// <summary>
/// Enumerates three ad kinds with explicit integer values zero through two.
/// </summary>
public enum AdType
{
    DefaultAd   = 0,
    TestAd = 1,
    TestBanner = 2
}
