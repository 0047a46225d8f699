/// <summary>
/// How MultiScaleCamera fits the design size to the screen.
/// </summary>
public enum ScalePolicy
{
    UNSCALED = 0,
    EXACT_FIT,
    FIXED_WIDTH,
    FIXED_HEIGHT,
    NO_BORDER,
    STRETCH,
}
