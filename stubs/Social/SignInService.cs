// Stands in for a social sign-in service (login, friends, scores, invites): it signs in the local player and reads
// friends and scores from social.json in the data folder; it never goes to a network. With no file, sign-in fails.
// social.json: {"player": {"id", "name", "picture", "score"}, "friends": [same], "invites": n}; picture is a file
// name in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

public class SignInService
{
    public class User
    {
        public string id;
        public string userName;
        public string pictureUrl;
        public Texture2D image;
    }

    public class Score
    {
        public long value;
        public int rank;
    }

    public User LocalUser { get; private set; }

    public List<User> Friends { get; private set; }

    private static string FilePath
    {
        get { return Path.Combine(Engine.DataDir, "social.json"); }
    }

    public bool SignIn()
    {
        JsonNode file = Read();
        LocalUser = file != null ? ReadUser(file["player"]) : null;
        Friends = new List<User>();
        if (file != null && file["friends"] is JsonArray friends)
        {
            foreach (JsonNode friend in friends)
            {
                Friends.Add(ReadUser(friend));
            }
        }
        return LocalUser != null;
    }

    public void SignOut()
    {
        LocalUser = null;
        Friends = null;
    }

    // Scores of the player and the friends by user id; rank 1 is the highest. Null when not signed in or unreadable.
    public Dictionary<string, Score> LoadScores()
    {
        JsonNode file = LocalUser != null ? Read() : null;
        if (file == null)
        {
            return null;
        }
        Dictionary<string, Score> scores = new Dictionary<string, Score>();
        scores[LocalUser.id] = new Score { value = ReadScore(file["player"]) };
        if (file["friends"] is JsonArray friends)
        {
            foreach (JsonNode friend in friends)
            {
                scores[(string)friend["id"] ?? string.Empty] = new Score { value = ReadScore(friend) };
            }
        }
        foreach (Score score in scores.Values)
        {
            score.rank = 1;
            foreach (Score other in scores.Values)
            {
                score.rank += other.value > score.value ? 1 : 0;
            }
        }
        return scores;
    }

    public bool ReportScore(long value)
    {
        JsonNode file = LocalUser != null ? Read() : null;
        if (file == null)
        {
            return false;
        }
        file["player"]["score"] = value;
        File.WriteAllText(FilePath, file.ToJsonString());
        return true;
    }

    // The invite dialog's answer: how many friends were invited (0 = cancelled).
    public int InviteFriends()
    {
        JsonNode file = LocalUser != null ? Read() : null;
        return file != null && file["invites"] != null ? (int)file["invites"] : 0;
    }

    // The file, or null when it is missing, unreadable or has no player.
    private static JsonNode Read()
    {
        try
        {
            JsonNode file = File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)) : null;
            return file != null && file["player"] != null ? file : null;
        }
        catch (System.Text.Json.JsonException)
        {
            return null;
        }
    }

    private static User ReadUser(JsonNode node)
    {
        string picture = (string)node["picture"];
        return new User
        {
            id = (string)node["id"] ?? string.Empty,
            userName = (string)node["name"] ?? string.Empty,
            pictureUrl = string.IsNullOrEmpty(picture) ? null : new Uri(Path.GetFullPath(Path.Combine(Engine.DataDir, picture))).AbsoluteUri
        };
    }

    private static long ReadScore(JsonNode node)
    {
        return node["score"] != null ? (long)node["score"] : 0;
    }
}
