/*
 * Forwards named analytics events to static Java methods of the game's Android activity class. On
 * every other platform both methods do nothing. The constants are the event names passed to
 * logEvent.
 */
using UnityEngine;

public class AppEventsUtil {
    public const string EVENT_FIRST_WIN = "first_win";
    public const string EVENT_SEE_VIDEO = "see_video";
    public const string EVENT_DAILY_3 = "daily_3";
    public const string EVENT_FIRST_PLAY_3 = "first_3_deals";
    public const string EVENT_10_DEALS = "10_deals";

    public const string EVENT_MAGICS_5  = "use_magic";
    public const string EVENT_NEW_GAME_5 = "new_game";
    public const string EVENT_THEMES_3 = "set_theme";

    public static void logEvent(string name) {
        if (Application.platform == RuntimePlatform.Android) {
            // A new AndroidJavaClass handle is created on every call.
            AndroidJavaClass jc = new AndroidJavaClass("com.puzzlegame.card.solitaireseasons.UnityPlayerActivity");
            
            if (jc != null) {
                jc.CallStatic("logEvent", name);
                jc.Dispose();
            }
        }
    }

    public static void logDealEvent(string dealCount) {
        if (Application.platform == RuntimePlatform.Android) {
            AndroidJavaClass jc = new AndroidJavaClass("com.puzzlegame.card.solitaireseasons.UnityPlayerActivity");
            
            if (jc != null) {
                jc.CallStatic("logDealEvent", dealCount);
                jc.Dispose();
            }
        }
    }
}
