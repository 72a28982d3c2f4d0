/*
 * Builds an Orthello animation from serializable settings. For each frameset it loads or reuses a
 * texture, wraps it in a registered sprite sheet, and then builds a frameset bound to that sheet.
 * It finally registers one animation that holds all the framesets. An animation whose name is
 * already registered is returned as it is, so repeated calls create no duplicate objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationUtil
{
  
  public AnimationUtil()
  {
  }

  public static OTAnimation CreateAnimation(AnimationSettings animSettings)
  {
    //check if animation already exists
    OTAnimation oldAnimation = OT.AnimationByName(animSettings.Name);
    if(oldAnimation != null)
    {
      Debug.Log("Animation " + animSettings.Name  + " already exists.");
      return oldAnimation;
    }

    //create sprite sheet objects
    foreach(FramesetSettings settings in animSettings.FramesetSettings)
    {
      // Sheets are registered before any frameset is built, because CreateFrameSet looks each
      // sheet up by name.
      OT.RegisterContainer(CreateSpriteSheet(settings, animSettings.Name));
    }

    //create frameset objects
    List<OTAnimationFrameset> framesets = new List<OTAnimationFrameset>();
    foreach(FramesetSettings settings in animSettings.FramesetSettings)
    {
      framesets.Add(CreateFrameSet(settings));
    }

    OTAnimation animation = (new GameObject()).AddComponent<OTAnimation>();
    animation.framesets = framesets.ToArray();
    OT.RegisterAnimation(animation);

    //set name of animation
    animation.name = animSettings.Name;
    animation.duration = animSettings.Duration;
    return animation;
  }
  
  private static OTSpriteSheet CreateSpriteSheet(FramesetSettings settings, string animationFolder)
  {
    OTSpriteSheet sheet = (new GameObject()).AddComponent<OTSpriteSheet>();
    string texturePath = animationFolder + "/" + settings.Name;

    if(settings.Texture == null)
    {
      // The loaded texture is stored back on the settings object, so a later call with the same
      // settings skips loading.
      settings.Texture = LoadSpriteSheet(texturePath);

      if(settings.Texture == null)
      {
        throw new MissingReferenceException("Unable to load texture from Assets/" + texturePath);
      }
    }

    // Integer division truncates: a 512-pixel-wide texture with FramesX 5 gives 102-pixel frames.
    // FramesX and FramesY must be nonzero.
    int frameWidth = settings.Texture.width / settings.FramesX;
    int frameHeight = settings.Texture.height / settings.FramesY;
    
    sheet.texture = settings.Texture;
    sheet.sheetSize = new Vector2(settings.Texture.width, settings.Texture.height);
    sheet.framesXY = new Vector2(settings.FramesX, settings.FramesY);
    sheet.frameSize = new Vector2(frameWidth, frameHeight);
    sheet.name = settings.Name;
    
    return sheet;
  }

  private static OTAnimationFrameset CreateFrameSet(FramesetSettings settings)
  {
    // endFrame is the last zero-based index, so TotalFrames 12 gives 11. The container is the
    // sheet that CreateSpriteSheet gave the same name.
    return new OTAnimationFrameset()
    {
      name = settings.Name,
      endFrame = settings.TotalFrames - 1,
      container = OT.ContainerByName(settings.Name)
    };
  }

  private static Texture2D LoadSpriteSheet(string texturePath)
  {
    return (Texture2D)Resources.Load(texturePath, typeof(Texture2D));
  }
}

[System.Serializable]
public class FramesetSettings
{
  public string Name;
  public Texture Texture;
  public int FramesX;
  public int FramesY;
  public int TotalFrames;
  public int FramesPerSecond;
}

[System.Serializable]
public class AnimationSettings
{
  public string Name;
  public float Duration;
  public FramesetSettings[] FramesetSettings;
}
