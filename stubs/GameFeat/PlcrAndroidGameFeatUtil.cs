// Stand-in for the GameFeat ad wall (the game's wrapper around the GameFeat SDK). There are no ads here: set-up and
// clicks do nothing, and the list of custom ads is empty.
public static class PlcrAndroidGameFeatUtil
{
	public static void SetUp() { }
	public static string GetCustomAds() { return "[]"; }
	public static void OnAdReviewClick(int adId) { }
	public static void OnAdStoreClick(int adId) { }
}
