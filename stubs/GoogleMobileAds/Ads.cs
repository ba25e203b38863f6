// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): ads that load, show and hide, logged.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Bottom
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize("smart banner");

        readonly string name;

        AdSize(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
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
        readonly AdSize size;
        readonly AdPosition position;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            size = adSize;
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("[Ads] banner loaded (" + size + ", " + position + ")");
        }

        public void Show()
        {
            Debug.Log("[Ads] banner shown");
        }

        public void Hide()
        {
            Debug.Log("[Ads] banner hidden");
        }

        public void Destroy()
        {
            Debug.Log("[Ads] banner destroyed");
        }
    }

    public class InterstitialAd
    {
        bool loaded;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Debug.Log("[Ads] interstitial loaded");
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            Debug.Log("[Ads] interstitial shown");
        }
    }
}
