using GoogleMobileAds.Api;
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// This interface is custom native template client interface and it specifies
    /// what the CustomNativeTemplateAd object need from ad platform underneath if they
    /// want to build up dynamically.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        /// <summary>
        /// Returns a string identifying the custom native template ad format. You can use
        /// this string to differentiate between the different possible formats that you may
        /// encounter.
        /// </summary>
        /// <returns>The formatId.</returns>
        string GetTemplateId();

        /// <summary>
        /// Returns the image in byte array mapped to given string.
        /// </summary>
        /// <returns>The image in byte array.</returns>
        /// <param name="key">String id of an image asset.</param>
        byte[] GetImageByteArray(string key);

        /// <summary>
        /// Returns a list of the string ids for custom native template ad.
        /// </summary>
        /// <returns>A list contaning string ids for custom native template ad.</returns>
        List<string> GetAvailableAssetNames();

        /// <summary>
        /// Returns the text asset associated with the string id.
        /// </summary>
        /// <returns>Text asset paired with given string id.</returns>
        /// <param name="key">String id mapped with text asset.</param>
        string GetText(string key);

        /// <summary>
        /// Executes the click action for the given string id.
        /// </summary>
        /// <param name="assetName">String id.</param>
        void PerformClick(string assetName);

        /// <summary>
        /// Records an impression.
        /// </summary>
        void RecordImpression();
    }
}
