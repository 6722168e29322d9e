/*
 * Shared ad types for IxriTra: a parameterless event handler, load strategies, load lifecycle
 * states, integer IDs for ad placements and the available banner kinds.
 */
using System;

namespace IxriTra
{
    public delegate void ADEventHandler();

    public enum ADLoadType
    {
        Single,
        Sequence,
        Concurrency
    }

    public enum ADStatus
    {
        Init,
        Loading,
        LoadSuccess,
        LoadFailure,
        Shown
    }

    public static class ADViewIDConstants
    {
        public const int Launch = 1;
        public const int NewGame = 2;
        public const int Win = 3;

        public const int PlayBanner = 4;
        public const int PlayMenu = 5;

        public const int Resume = 6;
        public const int MagicVideo = 7;

        public const int Ceiling = 8;

        public const int FlipCard = 15;
        public const int QuitGame = 16;
    }

    /// <summary>
    /// Banner kinds cover one AdMob style and three Audience Network styles, with Unknown as the
    /// default.
    /// </summary>
    public enum BannerADType
    {
        Unknown,
        AdMobBanner,
        FBBanner,
        FBNativeSlideBanner,
        FBNativeBanner
    }
}
