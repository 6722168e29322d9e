/*
 * Lifetime statistics and the top-score list are held in one static instance, loaded from a
 * BinaryFormatter file on first use and rewritten whole by SaveRecord. Loading falls back to a
 * fresh record when the file is missing or unreadable, and fills in counters that a stored record
 * left at zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[Serializable]
public class GameRecord
{
	/// <summary>
	/// LEVEL_PATH is a constant, so LoadRecord can use it even though this initializer comes first.
	/// </summary>
	public static GameRecord record = LoadRecord();
	public int bestScore;
	public int bestTime;
	public int vegasBestTime;
	public int gamesWon;
	public int totalGames;
	public int gamesWonTrue;
	public int totalGamesTrue;
	public int magicConsumedCount;
	public int themeChangedCount;

	public List<ScoreRecord> scoreRecordList;
	
	private const string LEVEL_PATH = "/gr.dat";

    public GameRecord()
    {
	}

    public static GameRecord LoadRecord()
    {
        if (File.Exists(Application.persistentDataPath + LEVEL_PATH))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = null;
            GameRecord record = null;

            try {
                file = File.Open(Application.persistentDataPath + LEVEL_PATH, FileMode.Open);
                record = (GameRecord)bf.Deserialize(file);
            } catch {
            }
            finally {
                if(file != null) {
                    file.Close();
                }
            }

            if(record != null)
            {
                // Compatibility fix
                if (record.gamesWon > 0 && record.totalGames == 0)
                {
                    // For example, a stored record with gamesWon 7 and totalGames 0 gets
                    // totalGames 7, and then both True counters become 7 as well.
                    record.totalGames = record.gamesWon;
                }

                if (record.gamesWonTrue == 0 && record.totalGamesTrue == 0)
                {
                    record.gamesWonTrue = record.gamesWon;
                    record.totalGamesTrue = record.totalGames;
                }
            }
            
            return record != null ? record : new GameRecord();
        }
        
        return new GameRecord();
    }
    
    public static void SaveRecord()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = null;
        
        try {
            file = File.Create(Application.persistentDataPath + LEVEL_PATH);
            // Write errors are swallowed, which leaves the file stale while the record in memory
            // keeps its changes.
            bf.Serialize(file, record);
        } catch {      
        } finally {
            if(file != null) {
                file.Close();
            }
        }
    }

}
