/*
 * Plays a pedestal slideshow with UIToolkit sprites: an intro slide with an overlay image, a
 * sequence of slides, then an outro with overlay text, and finally End. Each slide names the
 * texture atlas it lives in. When the atlas changes, a new UIToolkit is built and the previous one
 * is destroyed, so one toolkit per atlas is alive during each transition. Fades are tracked in
 * playingAnimations so End can stop them. Tapping a slide button cuts the current wait short.
 * Begin must be called first, because it sets the slide list, scale and manager that the coroutine
 * reads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Easing;

public class PedestalSlideshow : MonoBehaviour
{
    public enum SetSlides
    {
        DarkForest,
        DarkCity,
        Moon,
        Desert
    }
    /// <summary>
    /// Pairs the UIToolkit config name of an atlas with the sprite name of one slide inside it.
    /// </summary>
    private class ToolkitSlideMap
    {
        public string toolkitName;
        public string slideName;

        public ToolkitSlideMap(string toolkitName, string slideName)
        {
            this.toolkitName = toolkitName;
            this.slideName = slideName;
        }
    }

    public float fadeDuration = 0.5f;
    public float slideDuration = 3f;
    public float textDuration = 1f;

    private const string miscelaneousAtlas = "Pedestal_Misc";
    private const string introSlide = "introOutro.png";
    private const string outroText = "outro.png";

    public SetSlides currentSlides = SetSlides.DarkForest;

    /// <summary>
    /// In every set, entry 0 is the intro overlay from the misc atlas. The remaining entries are
    /// shown in order. Consecutive entries that share an atlas reuse the same toolkit.
    /// </summary>
    static private readonly Dictionary<SetSlides, ToolkitSlideMap[]> slideSets = new Dictionary<SetSlides, ToolkitSlideMap[]>()
    {
        {
            SetSlides.DarkForest,
            new ToolkitSlideMap[] {
                new ToolkitSlideMap(miscelaneousAtlas, "darkWorld_intro.png"),
                new ToolkitSlideMap("Pedestal_DarkWorldAtlas", "darkWorld_01.png"),
                new ToolkitSlideMap("Pedestal_DarkWorldAtlas", "darkWorld_02.png"),
                new ToolkitSlideMap("Pedestal_DarkWorldAtlas2", "darkWorld_03.png"),
                new ToolkitSlideMap("Pedestal_DarkWorldAtlas2", "darkWorld_04.png"),
                new ToolkitSlideMap("Pedestal_DarkWorldAtlas3", "darkWorld_05.png"),
                new ToolkitSlideMap("Pedestal_DarkWorldAtlas3", "darkWorld_06.png"),
                new ToolkitSlideMap("Pedestal_DarkWorldAtlas4", "darkWorld_07.png"),
                new ToolkitSlideMap("Pedestal_DarkWorldAtlas4", "darkWorld_08.png")
            }
        },
        {
            SetSlides.DarkCity,
            new ToolkitSlideMap[] {
                new ToolkitSlideMap(miscelaneousAtlas, "darkCity_intro.png"),
                new ToolkitSlideMap("Pedestal_DarkCityAtlas", "darkCity_01.png"),
                new ToolkitSlideMap("Pedestal_DarkCityAtlas", "darkCity_02.png"),
                new ToolkitSlideMap("Pedestal_DarkCityAtlas2", "darkCity_03.png"),
                new ToolkitSlideMap("Pedestal_DarkCityAtlas2", "darkCity_04.png"),
                new ToolkitSlideMap("Pedestal_DarkCityAtlas3", "darkCity_05.png"),
                new ToolkitSlideMap("Pedestal_DarkCityAtlas3", "darkCity_06.png"),
                new ToolkitSlideMap("Pedestal_DarkCityAtlas3", "darkCity_07.png")
            }
        },
        {
            SetSlides.Moon,
            new ToolkitSlideMap[] {
                new ToolkitSlideMap(miscelaneousAtlas, "moonIntro.png"),
                new ToolkitSlideMap("Pedestal_MoonAtlas", "moon_01.png"),
                new ToolkitSlideMap("Pedestal_MoonAtlas", "moon_02.png"),
                new ToolkitSlideMap("Pedestal_MoonAtlas2", "moon_03.png"),
                new ToolkitSlideMap("Pedestal_MoonAtlas2", "moon_04.png"),
                new ToolkitSlideMap("Pedestal_MoonAtlas2", "moon_05.png")
            }
        },
        {
            SetSlides.Desert,
            new ToolkitSlideMap[] {
                new ToolkitSlideMap(miscelaneousAtlas, "desertTrans1.png"),
                new ToolkitSlideMap("Pedestal_DesertAtlas", "desert_1.png"),
                new ToolkitSlideMap("Pedestal_DesertAtlas", "desert_2.png"),
                new ToolkitSlideMap("Pedestal_DesertAtlas", "desert_3.png"),
                new ToolkitSlideMap("Pedestal_DesertAtlas2", "desert_4.png"),
                new ToolkitSlideMap("Pedestal_DesertAtlas2", "desert_5.png"),
                new ToolkitSlideMap("Pedestal_DesertAtlas2", "desert_6.png")
            }
        }
    };

    private UIToolkit _manager;

    private ToolkitSlideMap[] slides;

    /// <summary>
    /// Holds fades still running. Each removes itself on completion, and End stops whatever
    /// remains.
    /// </summary>
    private HashSet<UIAnimation> playingAnimations;
    /// <summary>
    /// Cleared by End. Every stage of the coroutine checks it, so ending mid-show skips the
    /// remaining stages.
    /// </summary>
    private bool continuePlaying;
    /// <summary>
    /// Set by each delay and cleared by a tap on a slide button, which ends the delay early.
    /// </summary>
    private bool wait;
    private float scaleFactor;

    public Coroutine Begin()
    {
        continuePlaying = true;
        slides = slideSets[currentSlides];

        // Sprites are sized relative to a 640-pixel-high screen. For example, a height of 1280
        // gives a factor of 2 and doubles each sprite's width and height.
        scaleFactor = Screen.height / 640f;

        if (_manager == null)
        {
            _manager = GetComponent<UIToolkit>();
            // The manager is fetched and enabled only on the first Begin. Later calls keep
            // whichever toolkit the previous run left in _manager.
            _manager.enabled = true;
        }
        
        playingAnimations = new HashSet<UIAnimation>();

        return StartCoroutine(PlaySlideshow());
    }

    public void End()
    {
        // The guard covers only stopping the fades. The progress record and Level.Win below run on
        // every call, including the call made by PlaySlideshow itself.
        if (continuePlaying)
        {
            continuePlaying = false;

            foreach (var anim in playingAnimations)
                anim.stop();
        }
        GameProgress.instance.FindPedestal(currentSlides, true);

        GameObject lvl = GameObject.FindWithTag("Level");

        if (lvl != null)
            lvl.GetComponent<Level>().Win(false, 0);
    }

    private UIAnimation FadeFromTo(UISprite sprite, float alphaFrom, float alphaTo)
    {
        UIAnimation anim = sprite.alphaFromTo(fadeDuration, alphaFrom, alphaTo, Linear.easeInOut);
        playingAnimations.Add(anim);

        // Capturing anim lets the completion callback remove this exact animation from the set.
        anim.onComplete = () => playingAnimations.Remove(anim);

        return anim;
    }

    private IEnumerator RealTimeDelay(float delay)
    {
        wait = true;

        float end = Time.realtimeSinceStartup + delay;
        // realtimeSinceStartup does not follow Time.timeScale. The loop ends at the deadline, on a
        // tap, or when End clears continuePlaying.
        while (wait && continuePlaying && Time.realtimeSinceStartup < end)
            yield return null;
    }

    private UIButton BuildSlide(UIToolkit toolkit, string spriteName)
    {
        UIButton button = UIButton.create(toolkit, spriteName, spriteName);
        button.setSize(button.width * scaleFactor, button.height * scaleFactor);

        // Any tap on a slide clears wait, so the current RealTimeDelay ends at its next frame.
        button.onTouchUpInside += (sender) => wait = false;

        button.positionCenter();

        return button;
    }

    private UIToolkit BuildToolkitForConfigName(string configName)
    {
        if (_manager == null)
            _manager = GetComponent<UIToolkit>();

        // If the current toolkit already uses this config, it is reused, so no new texture is
        // loaded for slides that share an atlas.
        if (_manager.texturePackerConfigName.Equals(configName))
            return _manager;

        GameObject toolkitObject = new GameObject("UIToolkit");
        // Keeping the object inactive while the UIToolkit is added defers that component's Awake
        // until material and layer are copied and the object is activated.
        toolkitObject.SetActive(false);
        toolkitObject.transform.parent = gameObject.transform;
        toolkitObject.layer = gameObject.layer;

        UIToolkit newToolkit = toolkitObject.AddComponent<UIToolkit>();
        newToolkit.material = _manager.material;
        newToolkit.layer = _manager.layer;
        toolkitObject.SetActive(true);

        // The config name is set after activation, just before loadTextureAndPrepareForUse loads
        // that atlas.
        newToolkit.texturePackerConfigName = configName;
        newToolkit.loadTextureAndPrepareForUse();

        return newToolkit;
    }

    private UISprite BuildImageReplacement(UIToolkit toolkit, string spriteName, UIButton parent)
    {
        UISprite sprite = toolkit.addSprite(spriteName);
        sprite.setSize(sprite.width * scaleFactor, sprite.height * scaleFactor);
        // Parenting to the button and centering places the overlay over the slide.
        sprite.parentUIObject = parent;
        sprite.positionCenter();

        return sprite;
    }

    private IEnumerator PlaySlideshow()
    {
        if (continuePlaying)
        {
            // Entry 0 lives in the misc atlas, which also holds the intro and outro backgrounds.
            // The manager is switched to it only if it is not already loaded.
            if (!_manager.texturePackerConfigName.Equals(slides[0].toolkitName))
            {
                _manager.texturePackerConfigName = slides[0].toolkitName;
                _manager.loadTextureAndPrepareForUse();
            }

            UIButton button = BuildSlide(_manager, introSlide);

            UISprite imageReplacement = BuildImageReplacement(_manager, slides[0].slideName, button);
            // The overlay fade is started but not awaited. Only the button's fade, of the same
            // duration, is waited on.
            FadeFromTo(imageReplacement, 0, 1);
            yield return StartCoroutine(FadeFromTo(button, 0, 1).runningChain());

            if (continuePlaying)
            {
                yield return StartCoroutine(RealTimeDelay(textDuration));

                if (continuePlaying)
                {
                    // The overlay fades out without waiting. It is destroyed once the first slide
                    // transition ends.
                    FadeFromTo(imageReplacement, 1, 0);

                    int counter = 0;

                    for (int i = 1; continuePlaying && i < slides.Length; i++)
                    {
                        UIToolkit newManager = BuildToolkitForConfigName(slides[i].toolkitName);

                        UIButton newButton = BuildSlide(newManager, slides[i].slideName);

                        // When the atlas changes, the old slide fades out over the new one and
                        // counter restarts at 0.
                        if (newManager != _manager)
                        {
                            yield return StartCoroutine(FadeFromTo(button, 1, 0).runningChain());
                            counter = 0;
                        }
                        else
                        {
                            // Within one atlas, transitions alternate: an even counter fades the
                            // new slide in, an odd one fades the old slide out. In DarkForest,
                            // slide 1 changes atlas (fade out, counter 0), slide 2 shares it (fade
                            // in, counter 1), and slide 3 changes atlas again.
                            if (counter % 2 == 0)
                                yield return StartCoroutine(FadeFromTo(newButton, 0, 1).runningChain());
                            else
                                yield return StartCoroutine(FadeFromTo(button, 1, 0).runningChain());
                            counter++;
                        }

                        button.destroy();
                        if (imageReplacement != null)
                            imageReplacement.destroy();
                        imageReplacement = null;

                        if (newManager != _manager)
                        {
                            // If the old toolkit is the component on this GameObject, only the
                            // component and its renderer are removed, because this object runs the
                            // coroutine. Otherwise the whole child toolkit object is destroyed.
                            if (_manager.gameObject == gameObject)
                            {
                                Destroy(_manager);
                                Destroy(_manager.renderer);
                            }
                            else
                                Destroy(_manager.gameObject);
                        }

                        // The new slide and toolkit become current, so the next pass fades and
                        // destroys them.
                        button = newButton;
                        _manager = newManager;

                        yield return StartCoroutine(RealTimeDelay(slideDuration));
                    }

                    if (continuePlaying)
                    {
                        // The outro returns to the misc atlas, which builds a new toolkit unless
                        // the last slide already used that atlas.
                        UIToolkit newManager = BuildToolkitForConfigName(miscelaneousAtlas);

                        UIButton newButton = BuildSlide(newManager, introSlide);

                        imageReplacement = BuildImageReplacement(newManager, outroText, newButton);
                        FadeFromTo(imageReplacement, 0, 1);
                        yield return StartCoroutine(FadeFromTo(newButton, 0, 1).runningChain());

                        button.destroy();

                        if (newManager != _manager)
                        {
                            if (_manager.gameObject == gameObject)
                            {
                                Destroy(_manager);
                                Destroy(_manager.renderer);
                            }
                            else
                                Destroy(_manager.gameObject);
                        }

                        button = newButton;
                        _manager = newManager;

                        yield return StartCoroutine(RealTimeDelay(textDuration));

                        if (continuePlaying)
                        {
                            FadeFromTo(imageReplacement, 1, 0);
                            yield return StartCoroutine(FadeFromTo(button, 1, 0).runningChain());
                        }
                    }
                }
            }

            // This is reached after the outro or after End interrupted a stage, and removes
            // whatever slide is still shown.
            button.destroy();
            if (imageReplacement != null)
                imageReplacement.destroy();
        }

        // End runs here even when continuePlaying was already false on entry.
        End();
    }
}
