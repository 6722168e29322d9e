/*
 * Holds fixed target screen size constants whose width-to-height ratio is 9:16.
 */
using UnityEngine;

public class TargetScreen {
	public const float WIDTH = 10.8f;
	public const float HEIGHT = 19.2f;
}
