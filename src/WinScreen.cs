/*
 * Abstract end screen that adds write-only flags for three extras. Subclasses show each extra in
 * opaque white when achieved or half-transparent white otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public abstract class WinScreen: EndScreen
{
    protected static readonly Color ACHIEVED_COLOR = Color.white;
    protected static readonly Color UNACHIEVED_COLOR = new Color(1.0f, 1.0f, 1.0f, 0.5f);

    public abstract bool FirstExtraAchieved { set; }
    public abstract bool SecondExtraAchieved { set; }
    public abstract bool ThirdExtraIcon { set; }
}
