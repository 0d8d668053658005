// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): no ad service is reached; a banner
// prints what is done with it.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Bottom
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class BannerView
    {
        private readonly string adUnitId;
        private readonly AdPosition position;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.position = position;
        }

        /// <summary>
        /// This stub only logs; the real LoadAd requests an ad and shows it in the banner.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            Debug.Log("Banner " + adUnitId + " loaded at the " + position);
        }

        public void Hide()
        {
            Debug.Log("Banner " + adUnitId + " hidden");
        }

        public void Destroy()
        {
            Debug.Log("Banner " + adUnitId + " destroyed");
        }
    }
}
