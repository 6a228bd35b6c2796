// Stands in for NGUI's UISprite: keeps its sprite name and fill.
public class UISprite : UIWidget
{
    public string spriteName;
    public float fillAmount = 1f;
}
