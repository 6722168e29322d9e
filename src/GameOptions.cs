/*
 * Player settings are kept as one static instance, loaded from a BinaryFormatter file under
 * persistentDataPath the first time the type is used, and rewritten whole by Save. A missing,
 * unreadable or corrupt file silently yields defaults. Save swallows write errors, so the options
 * in memory can differ from the file.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[Serializable]
public class GameOptions
{
	public bool draw3;
	/// <summary>
	/// The helpers below map 0 to standard scoring and 1 to Vegas scoring.
	/// </summary>
	public int scoreType;
	public bool soundOff;
	public bool autoHintOff;
	public bool musicOff;
	/// <summary>
	/// This default applies only to freshly created options; a loaded file supplies its own stored
	/// value.
	/// </summary>
	public bool scoreAnimationOff = true;
	
	private const string DATA_FILE = "/go.dat";

    public GameOptions()
    {
	}

    public static GameOptions LoadOptions()
    {
        if (File.Exists(Application.persistentDataPath + DATA_FILE))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = null;
            GameOptions options = null;

            try {
                file = File.Open(Application.persistentDataPath + DATA_FILE, FileMode.Open);
                options = (GameOptions)bf.Deserialize(file);
            } catch {
            }
            finally {
                if(file != null) {
                    file.Close();
                }
            }
            
            return options != null ? options : new GameOptions();
        }
        
        return new GameOptions();
    }
    
    public static void Save()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = null;
        
        try {
            file = File.Create(Application.persistentDataPath + DATA_FILE);
            // Serializes the static options rather than an instance, so changes must be made on
            // GameOptions.options to be saved.
            bf.Serialize(file, options);
        } catch {            
        } finally {
            if(file != null) {
                file.Close();
            }
        }
    }

    public void SetScoreStandard()
    {
        scoreType = 0;
    }
    
    public void SetScoreVegas()
    {
        scoreType = 1;
    }
    
    public bool IsStandardScore()
    {
        return scoreType == 0;
    }
    
    public bool IsVegasScore()
    {
        return scoreType == 1;
    }
    
    /// <summary>
    /// Runs LoadOptions once, when the type initializes.
    /// </summary>
    public static GameOptions options = LoadOptions();

}
