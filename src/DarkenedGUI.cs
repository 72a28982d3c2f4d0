/*
 * Creates darkening backgrounds, sprites and buttons at a given depth and color on a UIToolkit
 * taken from the same GameObject. Items made with addToDestroy set, and every AddBackground
 * result, go into one list that ClearSprites destroys in a single call. Awake fetches the toolkit
 * and creates the list, and Start then loads the toolkit's texture.
 */
using UnityEngine;
using System;

using System.Collections.Generic;

public class DarkenedGUI : MonoBehaviour
{
  public UIToolkit darkGuiManager;

  public const string defaultName = "black.png";

  void Awake()
  {
    darkGuiManager = GetComponent<UIToolkit>();

    _sprites = new LinkedList<UISprite>();
  }

  private void Start()
  {
    darkGuiManager.loadTextureAndPrepareForUse();
  }

  public UISprite AddCustomSprite(int depth, Color color, string spriteName = defaultName, bool addToDestroy = true)
  {
    var sprite = darkGuiManager.addSprite(spriteName, 0, 0, depth);

    sprite.color = color;

    if (addToDestroy)
    {
      _sprites.AddLast(sprite);
    }

    return sprite;
  }


  public UIButton AddCustomSprite(int depth, Color color, UIxAnchor xAnchor, UIyAnchor yAnchor, string spriteName = defaultName, bool addToDestroy = true)
  {
    var button = MenuBase.BuildButton(darkGuiManager, spriteName, xAnchor, yAnchor, 0, 0, depth);
    button.color = color;

    if (addToDestroy)
    {
      _sprites.AddLast(button);
    }

    return button;
  }

  public UISprite AddBackground(int depth = 10, float alpha = 0.6f, string spriteName = defaultName, float colorValue = 1f)
  {
    var background = darkGuiManager.addSprite(spriteName, 0, 0, depth);
    // Sized to 1.1 times the screen and centered, so it overhangs each edge by 5%.
    background.setSize(Screen.width * 1.1f,
                       Screen.height * 1.1f);

    background.color = new Color(colorValue, colorValue, colorValue, alpha);
    background.positionCenter();

    _sprites.AddLast(background);

    return background;
  }

  public UIButton AddBackgroundButton(int depth, float alpha, Action callback, string buttonName = defaultName, bool addToDestroy = true)
  {
    var back = UIButton.create(darkGuiManager,
                               buttonName,
                               buttonName,
                               0, 0,
                               depth);

    back.setSize(Screen.width * 1.1f,
                 Screen.height * 1.1f);

    back.color = new Color(1f, 1f, 1f, alpha);

    back.positionCenter();

    if (callback != null)
    {
      // The wrapper drops the touched-button argument, since the callback takes none.
      back.onTouchUpInside += (obj) =>
      {
        callback();
      };
    }


    if (addToDestroy)
    {
      _sprites.AddLast(back);
    }

    return back;
  }

  /// <summary>
  /// Clears all the sprites added
  /// </summary>
  public void ClearSprites()
  {
    // Each parent is detached before destroy, and the list is then cleared so a later call does
    // not touch items that were already destroyed.
    foreach (var sprite in _sprites)
    {
      sprite.parentUIObject = null;
      sprite.destroy();
    }
    _sprites.Clear();
  }

  #region Member Variables
  private LinkedList<UISprite> _sprites;
  #endregion
}
