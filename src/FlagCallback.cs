/// <summary>
/// Callback type that delivers a FlagModel instance to its handler.
/// </summary>
public delegate void FlagCallback (FlagModel model);
