// Stands in for the Google Mobile Ads plugin: ads are not rebuilt. Only the namespace that the game names
// (using GoogleMobileAds.Api) is kept; nothing in it is called.
namespace GoogleMobileAds.Api {
    internal static class NotRebuilt {
    }
}
