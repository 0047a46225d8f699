/// <summary>
/// Drop physics, in board units (one cell = 1) per physics step of 1/60 s. With these values a
/// block falls its first cell in about 6 steps, reaches at most 0.4 cells a step, and bounces back
/// up for a few steps on landing.
/// </summary>
public class IngameConfig : Singleton<IngameConfig>
{
    public float Drop_ACC = 3f;                 // velocity gained per step while falling
    public float DROP_MAX_SPEED = 20f;          // velocity cap (diagonal drops use 70%)
    public float COLLISION_VELOCITY = -0.3f;    // velocity factor on landing; negative bounces up
    public float BOUNCE_END_VALUE = 40f;        // the bounce ends when velocity squared is at most this
    public float Block_Between_Distance = 1f;   // gap after which a slot counts its last block as gone
}
