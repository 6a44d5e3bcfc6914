/*
 * Platform-facing contract for SDK-wide settings: a setup call that takes an app ID, plus global
 * audio and iOS background settings, each set through a single-argument method.
 */
#region

using UnityEngine;

#endregion

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// The interface itself puts no range on the volume value and no order on the calls.
    /// </summary>
    public interface IMobileAdsClient
    {
        /// <summary>
        ///     Initialize the SDK with the NativeClient.
        /// </summary>
        /// <param name="appId">The AdMob app ID.</param>
        void Initialize(string appId);

        /// <summary>
        ///     Set the NativeClient application volume.
        /// </summary>
        /// <param name="volume">The volume to set.</param>
        void SetApplicationVolume(float volume);

        /// <summary>
        ///     Sets whether the NativeClient application is muted.
        /// </summary>
        /// <param name="muted">The mute state to set.</param>
        void SetApplicationMuted(bool muted);

        /// <summary>
        ///     Sets whether the SDK pauses when the application resigns active.
        /// </summary>
        /// <param name="pause">The boolean value to set.</param>
        void SetiOSAppPauseOnBackground(bool pause);
    }
}
