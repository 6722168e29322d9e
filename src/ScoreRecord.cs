/*
 * One saved high-score entry, pairing a deal score with the moment it was recorded.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class ScoreRecord
{
    public int score;
    public DateTime time;

    public ScoreRecord(int s, DateTime t)
    {
        score = s;
        time = t;
    }

}
