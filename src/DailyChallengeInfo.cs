/*
 * What the daily challenge knows for the whole run: today, from the server's time, and the
 * challenge just won, which the calendar shows as solved once and then clears.
 */
using System;

public class DailyChallengeInfo {
    public static DailyChallengeInfo instance = new DailyChallengeInfo();

    public DateTime today;
    public ChallengeInfo winningChallenge;

    public bool HasToday() {
        return today != default(DateTime);
    }
}
