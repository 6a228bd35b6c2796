/*
 * Fills one mission row. A completed mission shows the complete icon and its plain text, with the
 * label and background faded to half alpha. An incomplete mission shows the other icon and its
 * text followed by a period and its progress text. A null mission leaves the row as it was.
 */
using UnityEngine;

public class MissionListItem : MonoBehaviour {
	[SerializeField] private UISprite _iconComplete;
	[SerializeField] private UISprite _iconNotComplete;
	[SerializeField] private UILabel _descriptionLabel;
	[SerializeField] private UISprite _background;

	public void SetMission( IMission mission ) {
		if( mission != null ) {
			if( mission.IsCompleted ) {
				_iconComplete.gameObject.SetActive( true );
				_iconNotComplete.gameObject.SetActive( false );
	
				_descriptionLabel.text = mission.MissionData.Text;
				_descriptionLabel.color = new Color( 0.16f, 0.16f, 0.16f, 0.5f );

				_background.color = new Color( _background.color.r, _background.color.g, _background.color.b, 0.5f );

			} else {
				_iconComplete.gameObject.SetActive( false );
				_iconNotComplete.gameObject.SetActive( true );

				_descriptionLabel.text = mission.MissionData.Text + ". " + mission.ProgressText;
			}
		}
	}
}
