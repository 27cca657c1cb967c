/*
 * Picks Chinese or English content for a GameObject at Awake, based on the device's system
 * language. LABEL mode writes text to a UILabel; any other mode looks for a SpriteRenderer first
 * and a TextMesh second, and sets the sprite or the text of the first one found.
 */
using UnityEngine;

public class Localize : MonoBehaviour {

	public enum UITYPE
	{
		LABEL,TEXT_MESH,SPRITE_RENDER
	}

	public Sprite zhSprite;
	public Sprite engSprite;

	public string zhText;
	public string engText;

	public UITYPE mType = UITYPE.LABEL;

	// Use this for initialization
	void Awake () {

		// TEXT_MESH and SPRITE_RENDER both take the else path, so the mode does not decide which
		// of those components is used.
		if (mType == UITYPE.LABEL) {
			setupLabel();
		}
		else
		{
			setupMesh();
		}
	}
	
	private void setupMesh()
	{
		SpriteRenderer render = GetComponent<SpriteRenderer>();
		TextMesh mesh = GetComponent<TextMesh>();
		
		// Every language that is not Chinese gets English.
		if (isChinese()) {
			if(render)
			{
				render.sprite = zhSprite;
			}
			else if(mesh)
			{
				mesh.text = zhText;
			}
		}
		else
		{
			if(render)
			{
				render.sprite = engSprite;
			}
			else if(mesh)
			{
				mesh.text = engText;
			}
		}
	}
	
	// Chinese, Simplified or Traditional, selects the Chinese assets.
	private static bool isChinese()
	{
		return Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional;
	}

	private void setupLabel()
	{
		UILabel ul = GetComponent<UILabel>();
		
		if(isChinese())
		{
			Debug.Log("chinese");
			ul.text = zhText;
		}
		else
		{
			ul.text = engText;
		}
	}
}
