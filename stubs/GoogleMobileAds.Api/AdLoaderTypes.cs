// Stand-in for the GoogleMobileAds.Api types that src/GoogleMobileAds names: an ad request and the event
// arguments of a failed load and of a loaded custom template ad.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest { }
    public class AdFailedToLoadEventArgs : EventArgs { }
    public class CustomNativeEventArgs : EventArgs { }
}
