/*
 * The daily challenges solved on this device, keyed by their date as "yyyy-MM-dd". Like
 * GameRecord, one static instance is loaded from a BinaryFormatter file on first use and rewritten
 * whole by Save; a missing or unreadable file gives an empty record, and write errors are
 * swallowed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[Serializable]
public class DailyRecord {
    public static DailyRecord instance = LoadRecord();

    public Dictionary<string, LocalDailyRecord> records = new Dictionary<string, LocalDailyRecord>();

    private const string DAILY_PATH = "/dr.dat";

    public static DailyRecord LoadRecord() {
        DailyRecord record = null;
        if (File.Exists(Application.persistentDataPath + DAILY_PATH)) {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = null;

            try {
                file = File.Open(Application.persistentDataPath + DAILY_PATH, FileMode.Open);
                record = (DailyRecord)bf.Deserialize(file);
            } catch {
            } finally {
                if (file != null) {
                    file.Close();
                }
            }
        }

        return record != null && record.records != null ? record : new DailyRecord();
    }

    public static void Save() {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = null;

        try {
            file = File.Create(Application.persistentDataPath + DAILY_PATH);
            bf.Serialize(file, instance);
        } catch {
        } finally {
            if (file != null) {
                file.Close();
            }
        }
    }

    public bool IsDateSolved(string date) {
        return records.ContainsKey(date);
    }

    public void SetDateSolved(string date, LocalDailyRecord record) {
        records[date] = record;
    }
}

/// <summary>
/// One solved daily challenge: its deck and id, and the score, seconds and moves of the win.
/// </summary>
[Serializable]
public class LocalDailyRecord {
    public string deck;
    public long id;
    public int score;
    public int time;
    public int moves;
}
