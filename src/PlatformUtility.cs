/*
 * Asks for a store rating after wins. Each win is counted in PlayerPrefs; at the third one, on
 * Android, the game's activity is asked once to open the store's rating page.
 */
using UnityEngine;

public class PlatformUtility {
    private const string WIN_COUNT = "rating_win_count";
    private const string RATING_SHOWN = "rating_shown";
    private const int WINS_BEFORE_RATING = 3;

    public static void RecordGameWinForRating() {
        PlayerPrefs.SetInt(WIN_COUNT, PlayerPrefs.GetInt(WIN_COUNT) + 1);
    }

    // True when the rating page was asked for, so the caller skips its own win ad.
    public static bool ShowRatingIfNecessary() {
        if (Application.platform != RuntimePlatform.Android || PlayerPrefs.HasKey(RATING_SHOWN)
            || PlayerPrefs.GetInt(WIN_COUNT) < WINS_BEFORE_RATING) {
            return false;
        }
        AndroidJavaClass jc = new AndroidJavaClass("com.puzzlegame.card.solitaireseasons.UnityPlayerActivity");
        jc.CallStatic("showRating");
        PlayerPrefs.SetInt(RATING_SHOWN, 1);
        return true;
    }
}
