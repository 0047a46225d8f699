// Stand-in for the game servers' answers: users, episode progress and level specs, kept in memory from the shipped data files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        private class User
        {
            public string CaUid;
            public JObject Info;     // UserInfoContainer JSON
            public JObject Progress; // EpisodeProgressContainer JSON, made on first use
        }

        private const int MaxLevel = 120; // UserInfoContainer.MoveToNextGameLevel stops there

        private readonly Dictionary<string, User> usersByDevice = new Dictionary<string, User>();
        private readonly Dictionary<string, User> usersByCaUid = new Dictionary<string, User>();
        private User lastLogin;
        private int messageCount;

        // The shipped data files are plain JSON in the containers' own fields (DataContainerBase, compression off).
        private JObject ReadShipped(string fileName)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(streamingAssetsDir, fileName), Encoding.UTF8));
        }

        private JObject Result(bool ok)
        {
            return new JObject { ["result"] = ok, ["messageIdx"] = ++messageCount };
        }

        private User NewUser(string deviceId)
        {
            User user = new User { CaUid = (100001 + usersByDevice.Count).ToString(), Info = ReadShipped("cacheUserInfo.dat") };
            user.Info["myInfo"]["ca_uid"] = user.CaUid;
            user.Info["is_new"] = false;
            user.Info["regDate"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            usersByDevice[deviceId] = user;
            usersByCaUid[user.CaUid] = user;
            return user;
        }

        // The event's ca_uid names the user; an event without one belongs to the last login (this client's session).
        private User FindUser(JObject request)
        {
            string caUid = (string)request["ca_uid"];
            if (string.IsNullOrEmpty(caUid)) return lastLogin;
            usersByCaUid.TryGetValue(caUid, out User user);
            return user;
        }

        private JObject Progress(User user)
        {
            return user.Progress ?? (user.Progress = ReadShipped("cacheEpisodeProgress.dat"));
        }

        private JObject FindEpisode(User user, int episodeCode)
        {
            foreach (JToken episode in (JArray)Progress(user)["episodeProgressInfo"])
            {
                if ((int)episode["episodeCode"] == episodeCode) return (JObject)episode;
            }
            return null;
        }

        private JObject CheckVersion(JObject request)
        {
            JObject answer = Result(true);
            answer["server_version"] = (int?)request["version"] ?? 0;
            answer["force_update"] = 0;
            answer["title"] = "";
            answer["message"] = "";
            answer["link"] = "";
            answer["lang_en_ver"] = 0;
            return answer;
        }

        private JObject Login(JObject request)
        {
            string deviceId = (string)request["device_id"] ?? "";
            string caUid = (string)request["ca_uid"];
            // An account this server run has no record of is refused (401), so the client keeps its own copy;
            // its later messages are answered from a record of this run only, as its own server would.
            if (!string.IsNullOrEmpty(caUid) && !usersByCaUid.ContainsKey(caUid))
            {
                lastLogin = new User { CaUid = caUid, Info = ReadShipped("cacheUserInfo.dat") };
                return null;
            }
            if (!usersByDevice.TryGetValue(deviceId, out User user)) user = NewUser(deviceId);
            lastLogin = user;
            JObject answer = Result(true);
            answer["data"] = user.Info;
            return answer;
        }

        private JObject EpisodeInfo(JObject request)
        {
            User user = FindUser(request);
            if (user == null || !usersByCaUid.ContainsKey(user.CaUid)) return null;
            JObject answer = Result(true);
            answer["data"] = Progress(user);
            return answer;
        }

        // itemID = GlobalFunctions.GetSlotItemCode: 10000000 + episodeNo*10000 + subNo*1000 + (slotNo+1)*10 + imageIdx+1.
        // The request carries no price, so the coins stay as they are.
        private JObject EpisodeSave(JObject request)
        {
            User user = FindUser(request);
            int code = ((int?)request["itemID"] ?? 0) - 10000000;
            int slotNo = code / 10 % 100 - 1;
            JObject episode = user == null ? null : FindEpisode(user, 10000 + code / 10000 * 10 + code / 1000 % 10);
            bool ok = episode != null && slotNo >= 0;
            if (ok)
            {
                JArray slots = (JArray)(episode["selectedSlotItems"] ?? (episode["selectedSlotItems"] = new JArray()));
                while (slots.Count <= slotNo) slots.Add(-1);
                slots[slotNo] = code % 10; // imageIdx + 1, as EpisodeProgressInfo.UpdateSlotItem stores it
            }
            JObject answer = Result(ok);
            answer["remain_coin"] = user == null ? 0 : (int)user.Info["myInfo"]["coin"];
            return answer;
        }

        private JObject EpisodeMove(JObject request)
        {
            User user = FindUser(request);
            int episodeCode = (int?)request["episodeCode"] ?? 0;
            bool ok = user != null && FindEpisode(user, episodeCode) != null;
            if (ok) Progress(user)["currentEpisodeCode"] = episodeCode;
            return Result(ok);
        }

        // startOrEnd 0: the episode starts (current episode, prologue played); otherwise it ends (epilogue played).
        private JObject EpisodeStartEnd(JObject request)
        {
            User user = FindUser(request);
            int episodeCode = 10000 + ((int?)request["episodeNo"] ?? 0) * 10 + ((int?)request["episodeSubNo"] ?? 0);
            JObject episode = user == null ? null : FindEpisode(user, episodeCode);
            if (episode != null && ((int?)request["startOrEnd"] ?? 0) == 0)
            {
                Progress(user)["currentEpisodeCode"] = episodeCode;
                episode["isProloguePlayed"] = true;
            }
            else if (episode != null)
            {
                episode["isEpiloguePlayed"] = true;
            }
            return Result(episode != null);
        }

        // A clear of the user's current level moves it on by one, as FinaleController does on the client.
        private JObject GamePlayEnd(JObject request)
        {
            User user = FindUser(request);
            if (user == null) return Result(false);
            JToken myInfo = user.Info["myInfo"];
            int level = (int?)myInfo["current_game_level"] ?? 1;
            if ((bool?)request["isClear"] == true && (int?)request["gid"] == level && level < MaxLevel)
            {
                myInfo["current_game_level"] = level + 1;
            }
            return Result(true);
        }

        // commands: {"cmd":"get_data","id":0,"params":{"op":"select","from":"spec_game","where":{"gid":N}}} (or a list of them).
        // Answer: [{"id":0,"result":LevelData}]. A gid outside the shipped list answers {"gid":N} and nothing else,
        // which GameLevelDataContainer.UpdateLevelData turns down ("Level data update failed!") without an exception.
        private JArray AnswerSpec(JToken commands)
        {
            JArray answers = new JArray();
            foreach (JToken command in commands is JArray list ? list : new JArray(commands))
            {
                JToken parameters = command["params"];
                string from = (string)parameters?["from"];
                if ((string)command["cmd"] != "get_data" || (from != "spec_game" && from != "sandbox")
                    || (string)parameters["op"] != "select" || parameters["where"]?["gid"] == null)
                {
                    throw new ArgumentException("unknown spec command: " + command);
                }
                int gid = (int)parameters["where"]["gid"];
                JArray levels = (JArray)ReadShipped("cacheLevelData.dat")["levelDataList"];
                JToken level = gid >= 1 && gid <= levels.Count ? levels[gid - 1] : new JObject { ["gid"] = gid };
                answers.Add(new JObject { ["id"] = command["id"], ["result"] = level });
            }
            return answers;
        }
    }
}
