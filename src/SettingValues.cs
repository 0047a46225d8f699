using NorlaNex;

public class SettingValues : Singleton<SettingValues>
{
    public string DeviceType;

    private void Start()
    {
        DeviceType = "android";
    }

    public int Version = 99;
}
