/*
 * Gives access to a loaded custom native template ad: its template ID, image bytes and text by
 * asset key, and the asset names, and reports clicks and impressions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Common
{
    public interface ICustomNativeTemplateClient
    {
        string GetTemplateId();

        byte[] GetImageByteArray(string key);

        List<String> GetAvailableAssetNames();

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }
}
