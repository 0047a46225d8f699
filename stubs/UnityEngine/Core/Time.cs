// Stand-in for UnityEngine's Time: simulated time that follows Engine.Step(), not the wall clock (engine not available here).
namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)Engine.timeD;
        public static float deltaTime => Engine.inFixedUpdate ? fixedDeltaTime : Engine.frame == 0 ? 0f : Engine.FixedStep;
        public static float realtimeSinceStartup => (float)Engine.timeD;
        public static int frameCount => Engine.frame;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }
}
