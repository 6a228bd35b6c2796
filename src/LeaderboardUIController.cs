/*
 * Builds a friend leaderboard from the social manager's authenticated profile. It stacks one
 * prefab row per entry under an anchor and highlights the player's own row with a yellow tint.
 * When there is no authenticated profile with a score, it shows the not-connected label and button
 * instead. The list is rebuilt each time the object is enabled, and SocialAuthenticate asks the
 * social manager to sign in and reports the attempt to analytics.
 */
using UnityEngine;
using P31RestKit;

public class LeaderboardUIController : MonoBehaviour {

	[SerializeField] private UILabel _notConnecteLabel;
	[SerializeField] private UIImageButton _notConnecteButton;
	[SerializeField] private UIDraggablePanel _dragPanel;

	[SerializeField] private GameObject _friendListItem;
	[SerializeField] private Transform _listAnchor;

	#region MonoBehaviour
	private void OnEnable() {
		ShowFriendsList();
	}
	#endregion

	#region Methods
	public void Show() {
		gameObject.SetActive( true );
	}

	public void Hide() {
		gameObject.SetActive( false );
	}

	public void Close() {
		Hide();
	}

	public void ShowFriendsList() {
		// Destroy items
		foreach( Transform child in _listAnchor ) {
			// Destroy is deferred to the end of the frame, so the old rows are still children
			// while the new ones are being added.
			Destroy( child.gameObject );
		}
		
		// If it's authenticated and has a score
		if( RunnerSocialManager.Instance != null && RunnerSocialManager.Instance.IsAuthenticated() && 
			RunnerSocialManager.Instance.PlayerProfile != null && 
			RunnerSocialManager.Instance.PlayerProfile.Score != null ) {

			// pos counts the rows placed so far and sets each row's vertical slot, including the
			// player's own row.
			int pos = 0;
			float playerScore = RunnerSocialManager.Instance.PlayerProfile.Score.value;
			bool playerAdded = false;
			GameObject item;

			// Rows follow the order of Friends. The player's row goes just before the first friend
			// whose score is not strictly greater, so a tie puts the player above that friend. For
			// example, with player 50 and friends 80, 50, 30, the rows are 80, player, 50, 30 at
			// pos 0 to 3.
			foreach( UserProfile profile in RunnerSocialManager.Instance.PlayerProfile.Friends ) {
				if( profile.Score.value > playerScore ) {
					item = InstatiateListItem( pos++ );
					ProfileImageFrame frame = item.GetComponent< ProfileImageFrame >();
					frame.ShowFriend( profile );

				} else {
					ProfileImageFrame frame = null;
					// if it's the first time that the player score is smaller than
					// then add it to the list
					if( !playerAdded ) {
						item = InstatiateListItem( pos++ );
						frame = item.GetComponent< ProfileImageFrame >();
						frame.ShowFriend( RunnerSocialManager.Instance.PlayerProfile );
												
						frame.SetBgColor( new Color( 1.0f, 0.9f, 0.3f, 1.0f ) );
						playerAdded = true;
					} 

					item = InstatiateListItem( pos++ );
					frame = item.GetComponent< ProfileImageFrame >();
					frame.ShowFriend( profile );
				}
			}

			// if player haven't add at some point, this means it reached the bottom
			if( !playerAdded ) {
				// Reached when every friend outscored the player or the list is empty; with no
				// friends, the player's row is the only row, at pos 0.
				item = InstatiateListItem( pos++ );
				ProfileImageFrame frame = item.GetComponent< ProfileImageFrame >();
				frame.ShowFriend( RunnerSocialManager.Instance.PlayerProfile );

				frame.SetBgColor( new Color( 1.0f, 0.9f, 0.3f, 1.0f ) );
			}

			_notConnecteLabel.gameObject.SetActive( false );
			_notConnecteButton.gameObject.SetActive( false );
		} else {
			_notConnecteLabel.gameObject.SetActive( true );
			_notConnecteButton.gameObject.SetActive( true );
		}
	}

	/// <summary>
	/// Each row starts at the anchor's origin and is moved down by pos times its collider bounds
	/// height scaled by its local scale. For example, a height of 0.5 with a scale of 100 puts pos
	/// 2 at -100.
	/// </summary>
	private GameObject InstatiateListItem( int pos ) {
		GameObject item = Instantiate( _friendListItem ) as GameObject;
		item.transform.parent = _listAnchor;
		item.transform.localPosition = Vector3.zero;
							
		item.transform.Translate( new Vector3( 
			0.0f, 
			-( item.collider.bounds.size.y * item.transform.localScale.y ) * pos, 
			0.0f ) );

		return item;
	}

	/// <summary>
	/// Analytics is told of the attempt only when a social manager exists to attempt it.
	/// </summary>
	public void SocialAuthenticate() {
		if( RunnerSocialManager.Instance != null ) {
			RunnerSocialManager.Instance.Authenticate();

			if( NinjaAnalyticsManager.Instance != null ){
				NinjaAnalyticsManager.Instance.UserSocialTryAuthenticate( "Leaderboard" );
			}
		}
	}
	#endregion
}
