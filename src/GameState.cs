/*
 * Serializable snapshot of a deal in progress: the card piles, the action stack, time, score,
 * moves and mode, stored in one file under persistentDataPath. LoadState returns null both when
 * there is no file and when reading fails, after logging the error. SaveGameState with null
 * deletes the file, so null consistently means no saved game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[Serializable]
public class GameState
{
    private const string STATE_PATH = "/gs.dat";

	public List<Card> cards;
	/// <summary>
	/// BinaryFormatter needs every type reachable from these fields, including Card, CardAction,
	/// GameMode and ChallengeInfo, to be serializable; otherwise Serialize throws, and
	/// SaveGameState swallows the exception.
	/// </summary>
	public Stack<CardAction> actions;
	
	public List<Card>[] tableauStacks;

	public List<Card> stockCards;
	public List<Card> wasteCards;
	public Stack<Card>[] foundationStacks;
	
	public float time;
	public int score;
	public int moves;
	public bool isVegasMode;
	
	public int reuseStockTimes;
	
	public GameMode gameMode;
	public ChallengeInfo challengeInfo;
	
	public GameState()
    {
	}

    public static GameState LoadState()
    {
        FileStream file = null;
        
        try {
            if (File.Exists(Application.persistentDataPath + STATE_PATH))
            {
                BinaryFormatter bf = new BinaryFormatter();
                file = File.Open(Application.persistentDataPath + STATE_PATH, FileMode.Open);
                GameState state = (GameState)bf.Deserialize(file);
                file.Close();
                return state;
            }
        }
        catch(Exception e) {
            if(file != null) {
                file.Close();
            }
            Debug.Log(e.ToString());
        }
        
        return null;
    }
        
    public static void SaveGameState(GameState state)
    {
        string path = Application.persistentDataPath + STATE_PATH;
        if(state == null) {
            try {
                File.Delete(path);
            } catch {
            }
            return;
        }
        
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = null;
        
        try {
            file = File.Create(path);
            bf.Serialize(file, state);
        } catch {
        } finally {
            if(file != null) {
                file.Close();
            }
        }        
    }
    
}
