// Stand-in for Google Mobile Ads: there is no ad network, so a load completes at once and a shown interstitial closes at once.
namespace GoogleMobileAds.Api {
	public class AdRequest {
		public class Builder { public AdRequest Build() => new AdRequest(); }
	}

	public class AdFailedToLoadEventArgs : EventArgs { }

	public class InterstitialAd {
		readonly string adUnitId;
		bool loaded;
		public event EventHandler OnAdLoaded, OnAdClosed, OnAdLeavingApplication;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
		public void LoadAd(AdRequest request) { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); }
		public bool IsLoaded() => loaded;
		public void Destroy() => loaded = false;
		public void Show() { loaded = false; Console.WriteLine("interstitial shown: " + adUnitId); OnAdClosed?.Invoke(this, EventArgs.Empty); }
	}
}
