/*
 * Enumerates the five game modes; the enum carries the Serializable attribute.
 */
using System;

[Serializable]
public enum GameMode {
	Winning,
	DailyChallenge,
	Random,
	Vegas,
	Quick
}
