namespace GoogleMobileAds.Api
{
    using System;

    /// <summary> Provides data for the OnAdFailedToLoad event. </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
        /// <summary> The server response message. </summary>
        public string Message { get; set; }
    }
}
