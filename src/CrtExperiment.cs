/// <summary>
/// Two two-value enums, one for a trial's type and one for its side.
/// </summary>
public enum CRTTrialTypes {
    POINTING_LEFT,
    POINTING_RIGHT,
}

public enum CRTTrialSides {
    LEFT,
    RIGHT,
}
