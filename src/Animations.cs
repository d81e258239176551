/*
 * Holds a unit's named animations, which AnimationController searches by name, plus the idle and
 * attack animations it falls back to.
 */
using UnityEngine;

public class Animations : MonoBehaviour {
	public string defaultAni = "stand";
	public string defaultAtt = "a";

	public Ani[] Anis = new Ani[] {
		new Ani("stand", 0, string.Empty),
		new Ani("move", 0, string.Empty),
		new Ani("a", 0, string.Empty),
		new Ani("flinch", 0, "flinch"),
		new Ani("airFlinch", 0, "airFlinch"),
		new Ani("grounded", 0, string.Empty),
		new Ani("standUp", 0, string.Empty),
	};
} // Animations
