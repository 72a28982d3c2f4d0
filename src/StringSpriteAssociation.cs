/*
 * Pairs a string with a Sprite in a small record that Unity can serialize through its public
 * fields.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[Serializable]
public class StringSpriteAssociation {
    public StringSpriteAssociation(string s, Sprite sprite) {
        this.String = s;
        this.Sprite = sprite;
    }
    public string String;
    public Sprite Sprite;
}
