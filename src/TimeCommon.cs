/// <summary>
/// Callback type that delivers a TimeModel instance to its handler.
/// </summary>
public delegate void TimestampCallback (TimeModel model);
