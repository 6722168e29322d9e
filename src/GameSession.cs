/*
 * Win, loss, give-up and attempt counters for the current play session. currentSession starts as
 * an empty session. LoadLastSession only returns the previous session from disk, or null if it is
 * absent or unreadable, without replacing currentSession. SaveCurrentSession writes currentSession
 * over that file.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[Serializable]
public class GameSession
{
    public static GameSession currentSession = new GameSession();
    
	public int winCount;
	public int loseCount;
	public int giveupCount;
	public int triedCount;
	public int totalCount;

    private const string SESSION_PATH = "/ses.dat";

    public GameSession()
    {

	}

    public static GameSession LoadLastSession()
    {
        FileStream file = null;

        try {
            if (File.Exists(Application.persistentDataPath + SESSION_PATH))
            {
                BinaryFormatter bf = new BinaryFormatter();
                file = File.Open(Application.persistentDataPath + SESSION_PATH, FileMode.Open);
                GameSession session = (GameSession)bf.Deserialize(file);
                file.Close();
                return session;
            }
        }
        catch (Exception e) {
            if(file != null) {
                file.Close();
            }
            Debug.Log(e.ToString());
        }

        return null;
    }

    public static void SaveCurrentSession()
    {
        string path = Application.persistentDataPath + SESSION_PATH;

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = null;

        try {
            file = File.Create(path);
            bf.Serialize(file, currentSession);
        } catch {
        } finally {
            if(file != null) {
                file.Close();
            }
        }        
    }

    public void RestartAtMoves(int moves)
    {
        // Restarts after 10 or fewer moves are not counted. For example, 30 moves adds a give-up,
        // and 60 moves adds both a give-up and a try.
        if (moves > 10)
        {
            giveupCount += 1;
            if (moves > 50)
            {
                triedCount += 1;
            }
        }
    }

	/// <summary>
	/// Formats all five counters into one line of text.
	/// </summary>
	string ToDebugString() {
		return "win=" + winCount + ", giveup=" + giveupCount + ", tried=" + triedCount + ", lose=" + loseCount + ", total=" + totalCount;
	}

}
