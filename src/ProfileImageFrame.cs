/*
 * Shows a friend's photo, high score, name and optional rank, and animates the swap when a tween
 * is assigned. Awake routes the tween's finish message to TweenFinished. ShowFriend and HideFriend
 * play the tween in reverse; when it finishes reversing and a friend is set, the frame fills in
 * that friend and plays forward again, so the data changes while the frame is hidden. Without a
 * tween the fields change at once.
 */
using UnityEngine;

public class ProfileImageFrame : MonoBehaviour 
{
	[SerializeField] private UITexture _profileTexture;
	[SerializeField] private UILabel _highScoreLabel;
	[SerializeField] private UILabel _userName;
	[SerializeField] private UILabel _userRank;
	[SerializeField] private UISprite _background;
	[SerializeField] private UITweener _tweenAnimation;

	private UserProfile _friend;

	private void Awake()
	{
		if (_tweenAnimation != null)
		{
			_tweenAnimation.callWhenFinished = "TweenFinished";
			_tweenAnimation.eventReceiver = gameObject;
		}
	}

	public void ShowFriend(UserProfile friend)
	{
		_friend = friend;

		if (_tweenAnimation != null)
		{
			_tweenAnimation.Play(false);
		}
		else
		{
			FillNextFriend();
		}
	}

	public void HideFriend()
	{
		// With a tween, clearing _friend makes TweenFinished skip the refill, so the frame stays
		// in its reversed state and still holds the old data.
		_friend = null;
		
		if (_tweenAnimation != null)
		{
			_tweenAnimation.Play(false);
		}
		else
		{
			_profileTexture.mainTexture = Singleton<RunnerSocialManager>.Instance.DefaultProfileImage;
			_highScoreLabel.text = string.Empty;
			_userName.text = string.Empty;
		}
	}

	public void SetBgColor(Color color)
	{
		if (_background != null)
		{
			_background.color = color;
		}
	}

	private void FillNextFriend()
	{
		if (_friend.HasProfilePhoto)
		{
			_profileTexture.mainTexture = _friend.Profile.image;
		} 
		else
		{
			_profileTexture.mainTexture = Singleton<RunnerSocialManager>.Instance.DefaultProfileImage;
		}
		
		_highScoreLabel.text = _friend.Score.value.ToString();	
		_userName.text = _friend.Profile.userName;

		if (_userRank != null) _userRank.text = _friend.Score.rank.ToString();
	}
	
	private void TweenFinished()
	{
		if (_tweenAnimation.direction == AnimationOrTween.Direction.Reverse && _friend != null)
		{
			FillNextFriend();
			_tweenAnimation.Play(true);
		}
	}

}
