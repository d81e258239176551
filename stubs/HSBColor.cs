// Stand-in for the outside HSBColor helper script the game expects: a colour given as hue,
// saturation, brightness and alpha, each 0..1, turned into an engine Color.
using UnityEngine;

public struct HSBColor
{
	public float h, s, b, a;

	public HSBColor(float h, float s, float b, float a)
	{
		this.h = h; this.s = s; this.b = b; this.a = a;
	}

	public static Color ToColor(HSBColor hsb)
	{
		float h = (hsb.h - Mathf.Floor(hsb.h)) * 6f;
		int sector = (int)Mathf.Floor(h) % 6;
		float f = h - Mathf.Floor(h);
		float v = hsb.b, p = v * (1f - hsb.s), q = v * (1f - hsb.s * f), t = v * (1f - hsb.s * (1f - f));
		switch (sector)
		{
			case 0: return new Color(v, t, p, hsb.a);
			case 1: return new Color(q, v, p, hsb.a);
			case 2: return new Color(p, v, t, hsb.a);
			case 3: return new Color(p, q, v, hsb.a);
			case 4: return new Color(t, p, v, hsb.a);
			default: return new Color(v, p, q, hsb.a);
		}
	}
}
