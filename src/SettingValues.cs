/*
 * Holds the client version, device type and server endpoint strings read by the network code;
 * DeviceType is assigned only in Start, so earlier reads miss it.
 */
using NorlaNex;

public class SettingValues : Singleton<SettingValues>
{
    public string DeviceType;

    private void Start()
    {
        DeviceType = "android";
    }

    public int Version = 99;

    public string GameServerUrl = "http://new01.gameserver.example/caribbeanlife";
    public string LevelSpecUrl = "http://new01.gameserver.example/caribbeanlife/api.php";
    public string TestSpecUrl = "http://spec-data.example/game/api.php";
    public string ScreenshotUploadUrl = "http://upload.example/screens/admin/level_screenshot_upload.php";
}
