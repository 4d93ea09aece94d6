namespace GooglePlayGames
{
    /// This are the versions for the different platforms.
    public class PluginVersion
    {
        public const string VersionKeyCPP = "00911";
        public const string VersionKeyU5  = "00915";

        // current plugin version to support. (0.9.20)
        public const int VersionInt = 2336;
        public const string VersionString = "0.9.20";
        /// <summary>
        /// Five-digit key matching VersionString, for example "0.9.20" gives "00920".
        /// </summary>
        public const string VersionKey = "00920";

        // Minimum version code of Google Play Services Core (com.google.android.gms).
        public const int MinGmsCoreVersionCode = 0;
    };
}
