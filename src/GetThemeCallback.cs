/// <summary>
/// Callback type that delivers a ThemeModel instance to its handler.
/// </summary>
public delegate void GetThemeCallback (ThemeModel model);
