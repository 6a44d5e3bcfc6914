/*
 * Stand-in for the three GoogleMobileAds types the game's GoogleMobileAds/Common interfaces name,
 * written for this project; not the SDK's code. Nothing in the game loads such ads.
 */
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest { }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class CustomNativeEventArgs : EventArgs { }
}
