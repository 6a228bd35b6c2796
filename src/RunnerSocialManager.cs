/*
 * Signs the player in through SignInService, wraps the local user and the friends in UserProfiles
 * and fills in their leaderboard scores. Authenticate starts a download for every picture, and the
 * callback of the player's own picture goes to FinishAuthentication. That method publishes
 * PlayerProfile, raises EventAuthenticated and, on success, loads the scores and raises
 * EventScoreLoaded. The _authenticating flag blocks a second sign-in while one is in progress, and
 * lets FinishAuthentication drop a result that arrives after DeAuthenticate. Scores are loaded
 * again after each successful ReportScore.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Social login, friends leaderboard and invites over the sign-in service. Authentication ends once
/// the player's own picture is fetched; the scores are loaded right after it.
/// </summary>
public class RunnerSocialManager : Singleton<RunnerSocialManager>
{
    [SerializeField]
    private Texture2D _defaultProfileImage;

    private SignInService _service = new SignInService();
    /// <summary>
    /// True from the start of a sign-in until FinishAuthentication runs or DeAuthenticate clears
    /// it.
    /// </summary>
    private bool _authenticating;

    public event Action<bool> EventAuthenticated;
    public event Action<bool> EventScoreLoaded;

    public UserProfile PlayerProfile
    {
        get;
        private set;
    }

    public bool AuthenticationTried
    {
        get;
        private set;
    }

    public bool ScoreMismatchPopupDisplayed
    {
        get;
        set;
    }

    public Texture2D DefaultProfileImage
    {
        get { return _defaultProfileImage; }
    }

    public bool IsAuthenticated()
    {
        return PlayerProfile != null;
    }

    /// <summary>
    /// When already signed in, reports success again and reloads the scores.
    /// </summary>
    public void Authenticate()
    {
        // Set on every call, including the ones that return early, so callers can tell that a
        // sign-in was attempted.
        AuthenticationTried = true;
        if (IsAuthenticated())
        {
            FinishAuthentication(PlayerProfile);
            return;
        }
        if (_authenticating)
        {
            return;
        }
        _authenticating = true;
        if (!_service.SignIn())
        {
            // A failed sign-in reports false at once; with a null profile the guard in
            // FinishAuthentication passes, and _authenticating is cleared there.
            FinishAuthentication(null);
            return;
        }
        List<UserProfile> friends = new List<UserProfile>();
        foreach (SignInService.User friend in _service.Friends)
        {
            // Friend pictures load with no callback, so the profile can be published before they
            // arrive; each image is set on its user only if its download succeeds.
            friends.Add(new UserProfile(friend, null));
            DownloadPicture(friend, null);
        }
        UserProfile profile = new UserProfile(_service.LocalUser, friends);
        // Only the player's own picture decides when authentication finishes.
        DownloadPicture(_service.LocalUser, () => FinishAuthentication(profile));
    }

    public void DeAuthenticate()
    {
        _service.SignOut();
        _authenticating = false;
        PlayerProfile = null;
    }

    public void ReportScore()
    {
        // Scores are loaded again only when the service accepts the report.
        if (IsAuthenticated() && RunnerApp.Instance != null && _service.ReportScore(RunnerApp.Instance.PlayerProfile.Score))
        {
            ApplyScores();
        }
    }

    /// <summary>
    /// The service's score differs from the local best.
    /// </summary>
    public bool ScoreConflict()
    {
        // Any difference counts, in either direction: a service score of 120 against a local best
        // of 150 is a conflict.
        return PlayerProfile != null && PlayerProfile.Score != null && RunnerApp.Instance != null &&
            PlayerProfile.Score.value != RunnerApp.Instance.PlayerProfile.Score;
    }

    /// <summary>
    /// The friend with the lowest score above the given one, or null when nobody is ahead.
    /// </summary>
    public UserProfile FindNextRankedFriend(int score)
    {
        // Example: friends at 80, 130 and 200 with a score of 100 give the friend at 130; with a
        // score of 200 nobody is strictly higher, so the result is null.
        UserProfile next = null;
        foreach (UserProfile friend in PlayerProfile.Friends)
        {
            if (friend.Score != null && friend.Score.value > score && (next == null || friend.Score.value < next.Score.value))
            {
                next = friend;
            }
        }
        return next;
    }

    public void ShowInviteFriends(Action<int> invited)
    {
        // The callback gets the count returned by the service before this method returns.
        invited(_service.InviteFriends());
    }

    private void DownloadPicture(SignInService.User user, Action done)
    {
        // With no picture address there is nothing to load, so done runs at once and
        // authentication can still finish.
        if (string.IsNullOrEmpty(user.pictureUrl))
        {
            if (done != null)
            {
                done();
            }
            return;
        }
        FacebookBehaviourHelper.Instance.Download(user.pictureUrl, www =>
        {
            // A failed download still calls done, leaving the picture unset instead of stalling
            // authentication.
            if (string.IsNullOrEmpty(www.error))
            {
                user.image = www.texture;
            }
            if (done != null)
            {
                done();
            }
        });
    }

    private void FinishAuthentication(UserProfile profile)
    {
        // A log out while the picture was loading drops the late result.
        if (profile != null && profile != PlayerProfile && !_authenticating)
        {
            return;
        }
        // Reached for a null result, for a repeat of the profile already published, or for a
        // result while a sign-in is still in progress.
        _authenticating = false;
        PlayerProfile = profile;
        if (EventAuthenticated != null)
        {
            EventAuthenticated(profile != null);
        }
        if (profile != null)
        {
            bool loaded = ApplyScores();
            if (EventScoreLoaded != null)
            {
                EventScoreLoaded(loaded);
            }
        }
    }

    private bool ApplyScores()
    {
        Dictionary<string, SignInService.Score> scores = _service.LoadScores();
        // Returns false and leaves the scores as they were when the service gives none or the
        // player signed out in the meantime.
        if (scores == null || PlayerProfile == null)
        {
            return false;
        }
        PlayerProfile.Score = Find(scores, PlayerProfile);
        foreach (UserProfile friend in PlayerProfile.Friends)
        {
            friend.Score = Find(scores, friend);
        }
        // Best first, as the leaderboard lays the friends out.
        PlayerProfile.Friends.Sort((a, b) => b.Score.value.CompareTo(a.Score.value));
        return true;
    }

    private static SignInService.Score Find(Dictionary<string, SignInService.Score> scores, UserProfile user)
    {
        SignInService.Score score;
        // A user the service doesn't list gets a new empty Score, so every friend has a non-null
        // Score before the sort.
        return scores.TryGetValue(user.Profile.id, out score) ? score : new SignInService.Score();
    }
}
