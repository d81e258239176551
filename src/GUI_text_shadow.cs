/*
 * Draws a shadow behind a GUIText by creating a second GUIText under the same parent, offset down
 * and right, and copying this object's text settings onto it once in Start. Afterwards, callers
 * keep the shadow in step through the public methods, which change only the shadow. Each method
 * does nothing until Start has created the shadow.
 */
using UnityEngine;

public class GUI_text_shadow : MonoBehaviour {
	
	GameObject shadow;
	GUIText shadowGT, objGT;
	public Color shadow_color = new Color(50.0f/256.0f, 50.0f/256.0f, 50.0f/256.0f, 1);
	
	void Start () 
	{
		// The position given here is replaced a few lines below by an offset scaled to the font
		// size.
		shadow = GSF.createObj(gameObject.transform.parent.gameObject, "text_shadow", transform.position.x + 0.003f, transform.position.y - 0.003f);
		shadowGT = shadow.guiText;
		objGT = gameObject.guiText;
		
		// GUIText positions are in viewport units, so the offset grows with the font: fontSize 40
		// gives 40/20000 = 0.002 right and 0.002 down.
		float fsize_fine = (gameObject.guiText.fontSize/20000.0f);
		shadow.transform.position = new Vector3(transform.position.x+fsize_fine, transform.position.y-fsize_fine, transform.position.z - 0.05f);
		shadowGT.color = shadow_color;
		
		shadow.name = gameObject.name+"_shadow";
		shadowGT.text = objGT.text;
		shadowGT.alignment = objGT.alignment;
		shadowGT.anchor = objGT.anchor;
		shadowGT.font = objGT.font;
		shadowGT.fontSize = objGT.fontSize;
		shadowGT.fontStyle = objGT.fontStyle;
		shadowGT.lineSpacing = objGT.lineSpacing;
		shadowGT.material = objGT.material;
		shadowGT.pixelOffset = objGT.pixelOffset;
		shadowGT.richText = objGT.richText;
		shadowGT.tabSize = objGT.tabSize;
	}

	public void changeText (string _text)
	{
		// Only the shadow's text is set here; the original GUIText keeps whatever text the caller
		// gives it.
		string _text_wth_no_color = GSF.TextRemoveColor(_text);
		if (shadow != null) {shadowGT.text = _text_wth_no_color;}
	}
	public void changeActive (bool active)
	{
		if (shadow != null) {shadow.SetActive(active);}
	}

	public void changeTextPosition (Vector3 _pos)
	{
		if (shadow != null) {
			// This uses a fixed 0.0011 offset rather than the font-based one from Start, so the
			// two match only at fontSize 22. The shadow's own z is kept.
			shadow.transform.position = new Vector3(_pos.x+0.0011f, _pos.y-0.0011f, shadow.transform.position.z);
		}
	}
	
	public void showShadow (bool active)
	{
		if (shadow == null) {return;}
		
		shadow.SetActive(active);
	}
}
