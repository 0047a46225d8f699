// Stand-in for the AppsFlyer SDK: records each call it is asked to make.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static readonly List<string> Calls = new List<string>();

    public static void setAppsFlyerKey(string key) { Calls.Add("setAppsFlyerKey " + key); }
    public static void setAppID(string appID) { Calls.Add("setAppID " + appID); }
    public static void init(string devKey, string callbackObjectName) { Calls.Add("init " + devKey + " " + callbackObjectName); }
}
