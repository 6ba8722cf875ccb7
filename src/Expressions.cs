/// <summary>
/// The faces a dialog screen can show; the value indexes DialogScreensManager's expression screens and
/// sounds.
/// </summary>
public enum Expressions {
    Neutral,
    Happy,
    Sad,
    Angry
}
