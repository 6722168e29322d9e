/// <summary>
/// Callback type that hands a ChallengeModel to its handler when invoked.
/// </summary>
public delegate void ChallengeCallback (ChallengeModel model);
