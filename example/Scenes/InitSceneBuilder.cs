// Scene _0_Init: the boot script and the persistent managers (scene controller, crash log, SDKs, notifications).
using NorlaNex;
using UnityEngine;

namespace Example
{
    public static class InitSceneBuilder
    {
        public const string Name = "_0_Init";

        public static void Build()
        {
            Ui.Obj(null, "InitScene").AddComponent<InitScene>();

            // One root that lives across scene loads: SwitchScene does nothing without the controller.
            GameObject managers = Ui.Obj(null, "DoNotDestroyObjects");
            managers.AddComponent<DoNotDestroyObjects>();
            managers.AddComponent<SceneController>();
            managers.AddComponent<CrashManager>();
            managers.AddComponent<SDKInitializer>();
            managers.AddComponent<LocalPushNotification>();
        }
    }
}
