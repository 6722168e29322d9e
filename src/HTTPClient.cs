/*
 * Wraps server requests as coroutines. Each public method returns an iterator that a MonoBehaviour
 * must run with StartCoroutine. The request is created only when that iterator is first advanced.
 * GET waits for the WWW to finish and then hands it to a callback. That callback parses the
 * response text with JsonUtility into the model classes below, each of which mirrors a response
 * made of code, msg and a data object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HTTPClient {
    public static IEnumerator Timestamp(TimestampCallback callback) {
        return GET("http://api.cardserver.example/config/ts", (www) => {
            if (callback != null) {
                TimeModel model = null;

                // If parsing throws, the callback receives a fresh model whose fields keep their
                // defaults, so data is null.
                try {
                    model = JsonUtility.FromJson<TimeModel>(www.text);
                } catch {
                    model = new TimeModel();
                }

                callback(model);
            }
        });
    }

    public static IEnumerator Challenge(string dateString, ChallengeCallback callback) {
        // dateString is inserted into the query as it is.
        return GET("http://api.cardserver.example/play/challenge?date=" + dateString, (www) => {
            if (callback != null) {
                ChallengeModel model = null;

                try {
                    model = JsonUtility.FromJson<ChallengeModel>(www.text);
                } catch {
                    model = new ChallengeModel();
                }

                callback(model);
            }
        });
    }

    public static IEnumerator GET(string url, WWWCallback callback) {
        WWW www = new WWW(url);
        // Yielding the WWW suspends the coroutine until the download finishes. The callback then
        // runs with whatever text came back.
        yield return www;
        if (callback != null) {
            callback(www);
        }
        www.Dispose();
    }

    public static IEnumerator GetTheme(GetThemeCallback callback) {
        return GET("http://api.cardserver.example/theme/lists", (www) => {
            if (callback != null) {
                ThemeModel model = null;

                try {
                    model = JsonUtility.FromJson<ThemeModel>(www.text);
                } catch {
                    model = new ThemeModel();
                }

                callback(model);
            }
        });
    }

    public static IEnumerator Flag(string flag, FlagCallback callback) {
        // flag is sent as the name query parameter.
        return GET("http://api.cardserver.example/theme/hide/lists?name=" + flag, (www) => {
            if (callback != null) {
                FlagModel model = null;

                try {
                    model = JsonUtility.FromJson<FlagModel>(www.text);
                } catch {
                    model = new FlagModel();
                }

                callback(model);
            }
        });
    }
}

/// <summary>
/// JsonUtility fills only public fields of serializable classes, and field names must match the
/// JSON keys.
/// </summary>
[System.Serializable]
public class ResponseModel {
    public int code;

    public string msg;
}

public class ChallengeModel : ResponseModel {
    public ChallengeData data;
}

[System.Serializable]
public class ChallengeData {
    public long id;

    public string deck;

    public ChallengeRank[] ranks;
}

[System.Serializable]
public class ChallengeRank {
    public string name;
    public RankRecord[] rank;
}

[System.Serializable]
public class RankRecord {
    public string nick;

    public int value;
}

public class TimeModel : ResponseModel {
    public Timestamp data;
}

[System.Serializable]
public class Timestamp {
    public long ts;
}

[System.Serializable]
public class ThemeModel : ResponseModel {
    public ThemeData data;
}

[System.Serializable]
public class ThemeData {
    public Theme[] themes;
}

[System.Serializable]
public class Theme {
    public string id;
    public string thumbnail;
    public string link;
}

[System.Serializable]
public class ThemeDetails {
    public string id;
    public Cardface cardface;
    public Cardback cardback;
    public BG bg;
}

[System.Serializable]
public class Cardface {
    public string id;
    public string file;
}

[System.Serializable]
public class Cardback {
    public string id;
    public string file;
}

[System.Serializable]
public class BG {
    public string id;
    public string file;
}

public class FlagModel : ResponseModel {
    public FlagData data;
}

[System.Serializable]
public class FlagData {
    public string id;
    public FlagThemes[] themes;
}

[System.Serializable]
public class FlagThemes {
    public string id;
    public string background;
}
