/*
 * Contract over one custom native template ad: asset names serve as keys for fetching text or
 * image bytes, with clicks and impressions reported back.
 */
#region

using System.Collections.Generic;
using GoogleMobileAds.Api;

#endregion

namespace GoogleMobileAds.Common
{
    public interface ICustomNativeTemplateClient
    {
        string GetTemplateId();

        byte[] GetImageByteArray(string key);

        List<string> GetAvailableAssetNames();

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }
}
