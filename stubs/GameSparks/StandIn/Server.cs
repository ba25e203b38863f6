// Stand-in for the game's GameSparks back end: players signed in with Facebook, uploads, and the
// cloud-code events over the collection of levels (upload_Collection), kept in memory, and in DataFolder when it
// is set, so that a level is still there at the next launch (as a link to it needs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using GameSparks.Api.Messages;
using GameSparks.Core;

namespace GameSparks.StandIn
{
    public static class Server
    {
        // The folder that keeps the levels and the uploads between runs; null keeps them in memory only.
        public static string DataFolder;

        class Player
        {
            public string Id, FacebookId, Name;
        }

        static readonly object sync = new object();
        static readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
        static readonly Dictionary<string, byte[]> uploads = new Dictionary<string, byte[]>();
        static readonly Dictionary<string, Player> uploadUrls = new Dictionary<string, Player>();
        static readonly List<Dictionary<string, object>> levels = new List<Dictionary<string, object>>();
        static Player player;
        static bool loaded;

        static void Load()
        {
            if (loaded || DataFolder == null)
            {
                return;
            }
            loaded = true;
            Directory.CreateDirectory(Path.Combine(DataFolder, "uploads"));
            foreach (string file in Directory.GetFiles(Path.Combine(DataFolder, "uploads")))
            {
                uploads[Path.GetFileName(file)] = File.ReadAllBytes(file);
            }
            string saved = Path.Combine(DataFolder, "levels.json");
            if (File.Exists(saved))
            {
                foreach (Dictionary<string, JsonElement> level in JsonSerializer.Deserialize<List<Dictionary<string, JsonElement>>>(File.ReadAllText(saved)))
                {
                    Dictionary<string, object> record = new Dictionary<string, object>();
                    foreach (KeyValuePair<string, JsonElement> field in level)
                    {
                        record[field.Key] = field.Value.ValueKind == JsonValueKind.Number ? field.Value.GetInt64() : field.Value.GetString();
                    }
                    levels.Add(record);
                }
            }
        }

        static void Save()
        {
            if (DataFolder != null)
            {
                File.WriteAllText(Path.Combine(DataFolder, "levels.json"), JsonSerializer.Serialize(levels));
            }
        }

        static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        static string Text(Dictionary<string, object> data, string key)
        {
            return data.GetValueOrDefault(key) as string;
        }

        static Dictionary<string, object> Fail(Dictionary<string, object> response, string key, string value)
        {
            response["error"] = new Dictionary<string, object> { [key] = value };
            return response;
        }

        internal static Dictionary<string, object> Handle(Dictionary<string, object> request, string responseClass)
        {
            Dictionary<string, object> response = new Dictionary<string, object> { ["@class"] = responseClass };
            lock (sync)
            {
                Load();
                switch ((string)request["@class"])
                {
                    case ".FacebookConnectRequest":
                        return Connect(response, Text(request, "accessToken"));
                    // Downloads go by upload id alone, so a level from a launch link loads before sign-in.
                    case ".GetUploadedRequest":
                        string id = Text(request, "uploadId");
                        if (id == null || !uploads.TryGetValue(id, out byte[] upload))
                        {
                            return Fail(response, "uploadId", "INVALID");
                        }
                        response["url"] = LocalEndpoint.BaseUrl + "uploads/" + id;
                        response["size"] = (long)upload.Length;
                        return response;
                }
                if (player == null)
                {
                    return Fail(response, "authentication", "NOTAUTHORIZED");
                }
                switch ((string)request["@class"])
                {
                    case ".AccountDetailsRequest":
                        response["displayName"] = player.Name;
                        response["userId"] = player.Id;
                        response["externalIds"] = new Dictionary<string, object> { ["FB"] = player.FacebookId };
                        return response;
                    // The stand-in Facebook accounts are all friends; only the signed-in one is online.
                    case ".ListGameFriendsRequest":
                        List<object> friends = new List<object>();
                        foreach (Player other in players.Values)
                        {
                            if (other != player)
                            {
                                friends.Add(new Dictionary<string, object> { ["id"] = other.Id, ["displayName"] = other.Name, ["online"] = false });
                            }
                        }
                        response["friends"] = friends;
                        return response;
                    case ".GetUploadUrlRequest":
                        string token = NewId();
                        uploadUrls[token] = player;
                        response["url"] = LocalEndpoint.BaseUrl + "upload/" + token;
                        return response;
                    default:
                        return LogEvent(response, request);
                }
            }
        }

        // The token is the Facebook stand-in's "fbtoken:<userId>:<userName>".
        static Dictionary<string, object> Connect(Dictionary<string, object> response, string token)
        {
            string[] parts = (token ?? "").Split(':', 3);
            if (parts.Length != 3 || parts[0] != "fbtoken")
            {
                return Fail(response, "accessToken", "NOTAUTHENTICATED");
            }
            bool newPlayer = !players.TryGetValue(parts[1], out Player signedIn);
            if (newPlayer)
            {
                signedIn = players[parts[1]] = new Player { Id = "player" + parts[1], FacebookId = parts[1] };
            }
            signedIn.Name = parts[2];
            player = signedIn;
            response["displayName"] = signedIn.Name;
            response["newPlayer"] = newPlayer;
            response["userId"] = signedIn.Id;
            return response;
        }

        static Dictionary<string, object> LogEvent(Dictionary<string, object> response, Dictionary<string, object> request)
        {
            string id = Text(request, "id");
            Dictionary<string, object> level = levels.Find(l => (string)l["LvlID"] == id);
            List<Dictionary<string, object>> found;
            switch (Text(request, "eventKey"))
            {
                case "datauploaded":
                    string thumb = Text(request, "thumb");
                    if (id == null || thumb == null || !uploads.ContainsKey(id) || !uploads.ContainsKey(thumb))
                    {
                        return Fail(response, "id", "INVALID");
                    }
                    levels.Add(new Dictionary<string, object>
                    {
                        ["LvlID"] = id, ["LvlName"] = Text(request, "name"), ["ShortID"] = Text(request, "uri"),
                        ["Thumbnail"] = thumb, ["Name"] = player.Name, ["PlayerID"] = player.Id,
                        ["Time"] = Text(request, "time"), ["Attempts"] = 0L, ["Success"] = 0L, ["Likes"] = 0L
                    });
                    Save();
                    return response;
                case "fetchdata":
                    found = levels.FindAll(l => id == "*" || (string)l["LvlID"] == id);
                    break;
                case "fetchuserlevels":
                    found = levels.FindAll(l => (string)l["PlayerID"] == player.Id);
                    break;
                case "fetchLevelShort":
                    found = levels.FindAll(l => (string)l["ShortID"] == Text(request, "code"));
                    if (found.Count == 0)
                    {
                        return Fail(response, "code", "NOTFOUND");
                    }
                    break;
                case "deletedata":
                    if (level == null || (string)level["PlayerID"] != player.Id)
                    {
                        return Fail(response, "id", "INVALID");
                    }
                    levels.Remove(level);
                    foreach (string upload in new[] { id, (string)level["Thumbnail"] })
                    {
                        uploads.Remove(upload);
                        if (DataFolder != null)
                        {
                            File.Delete(Path.Combine(DataFolder, "uploads", upload));
                        }
                    }
                    Save();
                    return response;
                case "likelvl":
                    if (level == null)
                    {
                        return Fail(response, "id", "INVALID");
                    }
                    level["Likes"] = (long)level["Likes"] + 1;
                    Save();
                    return response;
                case "completedlvl":
                    if (level == null)
                    {
                        return Fail(response, "id", "INVALID");
                    }
                    level["Attempts"] = (long)level["Attempts"] + 1;
                    level["Success"] = (long)level["Success"] + Convert.ToInt64(request.GetValueOrDefault("won"));
                    Save();
                    return response;
                default:
                    return Fail(response, "eventKey", "INVALID");
            }
            // Copies, so an answer already given does not change with the collection.
            response["scriptData"] = new Dictionary<string, object>
            {
                ["upload_Collection"] = found.ConvertAll(l => (object)new Dictionary<string, object>(l))
            };
            return response;
        }

        // From the HTTP endpoint's threads: stores a file posted to an upload URL under a new upload id,
        // then tells the game with an UploadCompleteMessage. Null for an unknown or used URL.
        internal static string Store(string token, byte[] bytes, string fileName)
        {
            string id = NewId();
            Player owner;
            lock (sync)
            {
                if (!uploadUrls.Remove(token, out owner))
                {
                    return null;
                }
                uploads[id] = bytes;
                if (DataFolder != null)
                {
                    File.WriteAllBytes(Path.Combine(DataFolder, "uploads", id), bytes);
                }
            }
            Dictionary<string, object> message = new Dictionary<string, object>
            {
                ["@class"] = ".UploadCompleteMessage", ["uploadId"] = id, ["playerId"] = owner.Id,
                ["uploadData"] = new Dictionary<string, object> { ["fileName"] = fileName, ["playerId"] = owner.Id }
            };
            Dispatcher.Post(() => UploadCompleteMessage.Listener?.Invoke(new UploadCompleteMessage(new GSData(message))));
            return id;
        }

        internal static byte[] Download(string id)
        {
            lock (sync)
            {
                Load();
                return uploads.GetValueOrDefault(id);
            }
        }
    }
}
