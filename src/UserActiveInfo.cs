/*
 * Keeps launch and device data for the whole process. The static constructor gets an Android
 * device ID over JNI and falls back to the text "null"; it then maps the ID's last character to a
 * number. Launch adds one to a count saved in PlayerPrefs. IsFirstLaunch is true while the count
 * is 0 or 1, including before Launch runs.
 */
using UnityEngine;

public class UserActiveInfo
{
    private static int launchCount;
    private static string androidUuid;
    private static int lastUuidNumber;

    static UserActiveInfo()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            var jc = new AndroidJavaClass("com.puzzlegame.card.solitaireseasons.UnityPlayerActivity");
            if (jc != null)
            {
                androidUuid = jc.CallStatic<string>("getAndroidUuid");
            }
        }

        if (string.IsNullOrEmpty(androidUuid))
        {
            androidUuid = "null";
        }

        lastUuidNumber = parseLastUUidNumber();
    }

    public static bool IsFirstLaunch()
    {
        return launchCount <= 1;
    }

    public static void Launch()
    {
        launchCount = PlayerPrefs.GetInt("launch_count") + 1;
        PlayerPrefs.SetInt("launch_count", launchCount);
    }

    private static int parseLastUUidNumber()
    {
        int length = androidUuid.Length;
        // An ID ending in 'B' gives 11, and the fallback "null" ends in 'l' and gives 0.
        var last = androidUuid.ToLowerInvariant()[length - 1];
        if (last >= '0' && last <= '9')
        {
            return last - '0';
        }
        else if (last >= 'a' && last <= 'f')
        {
            return last - 'a' + 10;
        }

        return 0;
    }
}
