/// <summary>
/// StartValue aliases Options at 0, and EndValue is 8, one past MagicWand.
/// </summary>
public enum ThemeButtonType {
	StartValue = 0,
	Options = 0,
	Theme,
	Play,
	Hint,
	Undo,
	AddMark,
	Pause,
	MagicWand,
	EndValue,
}
