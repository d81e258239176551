/*
 * Serializable animation record holding a name, a five-slot sprite array, a per-frame duration
 * defaulting to 0.1 and a follow-up animation name.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Ani
{
    public string name;
    public string nextAni;
    public Sprite[] frames;
    public float frameDuration = 0.1f;

    public Ani(string _name, float _dur, string _na)
    {
        name = _name;
        // only stay default frame duration when 0 or negative
        if (_dur > 0f) frameDuration = _dur;
        nextAni = _na;
        frames = new Sprite[5];
    }
}
