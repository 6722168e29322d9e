/// <summary>
/// Callback types: one passes a selected day number, the other takes nothing.
/// </summary>
public delegate void DateSelectionCallback (int selectedDay);

public delegate void DialogAction ();
