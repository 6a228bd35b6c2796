using UnityEngine;

/// <summary>
/// Custom localization component. Attach to the same object that has the UILabel.
/// </summary>

[RequireComponent(typeof(UILabel))]
public class UILabelLocalize : MonoBehaviour
{
	public delegate string LocalizeEventDelegate(string key, Localization loc);

	[SerializeField]
	private string _key;

	private string mLanguage;
	private UILabel _label;

	public LocalizeEventDelegate LocalizeEvent; 

	public UILabel Label { get { return _label; } }
	public string Key { get { return _key; } }
	public string Text
	{

		set
		{
			Label.text = value;
		}
	}
	
	/// <summary>
	/// Localize the widget when the language has changed.
	/// </summary>
	
	void OnLocalize (Localization loc) 
	{
		if (mLanguage != loc.currentLanguage)
		{
			Localize(loc);
		}
		
		mLanguage = loc.currentLanguage;
	}

	/// <summary>
	/// The label is fetched in Awake so it is ready when Start relocalizes.
	/// </summary>
	void Awake()
	{
		_label = GetComponent<UILabel>();
	}
	
	void Start() 
	{ 
		Relocalize(); 
	}

	public void Relocalize()
	{
		if (Localization.instance != null)
		{
			Localize(Localization.instance);
		}
	}

	/// <summary>
	/// The text only changes when a LocalizeEvent handler returns a non-empty string. With no
	/// handler, or an empty result, the label keeps its current text.
	/// </summary>
	void Localize(Localization loc)
	{
		if(LocalizeEvent != null)
		{
			string overwriteText = LocalizeEvent(_key, loc);
			if(!string.IsNullOrEmpty(overwriteText))
			{
				Label.text = overwriteText;
				return;
			}
		} 
	}
}
