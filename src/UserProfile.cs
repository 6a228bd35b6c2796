using System.Collections.Generic;

/// <summary>
/// A signed-in player or one of their friends: the service's user record (name and picture), the
/// leaderboard score (null until scores load) and, for the player only, the friends.
/// </summary>
public class UserProfile
{
    public UserProfile(SignInService.User profile, List<UserProfile> friends)
    {
        Profile = profile;
        Friends = friends;
    }

    public SignInService.User Profile
    {
        get;
        private set;
    }

    public SignInService.Score Score
    {
        get;
        set;
    }

    public List<UserProfile> Friends
    {
        get;
        private set;
    }

    /// <summary>
    /// False until the picture download has finished, and when the user has no picture.
    /// </summary>
    public bool HasProfilePhoto
    {
        get { return Profile.image != null; }
    }
}
