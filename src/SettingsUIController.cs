/*
 * Settings screen that copies the app's music and sound-effect flags into checkboxes each time it
 * is enabled. It shows the build number when build info exists, and shows the logout button only
 * while the social session is authenticated. The checkbox handlers write changes back to
 * RunnerApp, and turning music on also starts the village background track at half volume when
 * nothing is playing.
 */
using UnityEngine;

public class SettingsUIController : MonoBehaviour
{
	[SerializeField] private UICheckbox _musicCheckBox;
	[SerializeField] private UICheckbox _sfxCheckBox;
	[SerializeField] private UILabel _buildNumberLabel;

	[SerializeField] private UIImageButton _logoutButton;

	private void OnEnable()
	{
		UpdateSettings();
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void UpdateSettings()
	{
		if (Singleton<RunnerApp>.Instance != null)
		{
			_musicCheckBox.isChecked = Singleton<RunnerApp>.Instance.IsMusicEnabled();
			_sfxCheckBox.isChecked = Singleton<RunnerApp>.Instance.IsSfxEnabled();
			
			if (RunnerApp.HasBuildInfo)
			{

				_buildNumberLabel.text = RunnerApp.BuildNumber;
			}
		}

		_logoutButton.gameObject.SetActive(Singleton<RunnerSocialManager>.Instance != null && Singleton<RunnerSocialManager>.Instance.IsAuthenticated());
	}

	private void OnActivateSFX(bool enabled)
	{
		if (Singleton<RunnerApp>.Instance != null)
		{
			Singleton<RunnerApp>.Instance.SetSfxSettings(enabled);
		}
	}

	private void OnActivateMusic(bool enabled)
	{
		if (Singleton<RunnerApp>.Instance != null)
		{
			Singleton<RunnerApp>.Instance.SetMusicSettings(enabled);
		}
		
		// Checking IsPlayingBGM keeps a track that is already playing from being restarted.
		if (enabled && Singleton<SoundManager>.Instance != null && !Singleton<SoundManager>.Instance.IsPlayingBGM())
		{
			Singleton<SoundManager>.Instance.PlayBGM(RunnerController.VillageBG, 0f, true);
			Singleton<SoundManager>.Instance.SetBGMVolume(0.5f);
		}
	}
}
