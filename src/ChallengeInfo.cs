/*
 * The daily challenge being played: the server's deck and id, and the day it belongs to.
 */
using System;

[Serializable]
public class ChallengeInfo {
    public string deck;
    public long id;
    public DateTime dateTime;
}
