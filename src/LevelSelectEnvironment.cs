/*
 * Wraps one environment toggle: LevelSelect sets its environment, label, picture, progress and
 * interactability, and OnChosen switches the toggle on and raises Chosen with the stored
 * environment.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class LevelSelectEnvironment : MonoBehaviour {

    public event Action<LevelEnvironment> Chosen;

    public LevelEnvironment Environment { get; set; }

    [SerializeField]
    private Image picture;

    public Sprite PictureSprite {
        set { picture.sprite = value; }
    }


    [SerializeField]
    private Text label;
    public string Text {
        get { return label.text; }
        set { label.text = value; }
    }

    [SerializeField]
    private Toggle m_toggle;

    public bool Interactable {
        get { return m_toggle.interactable; }
        set { m_toggle.interactable = value; }
    }

    [SerializeField]
    private Text m_ProgressLabel;
    public float Progress {
        set {
            // Shows whole percent rounded down, e.g. 0.456 gives "45 %".
            m_ProgressLabel.text = string.Format("{0} %", Mathf.FloorToInt(value*100));
        }
    }

    public void OnChosen() {

        m_toggle.isOn = true;

        if (null != Chosen) {
            Chosen(Environment);
        }
    }


    protected virtual void Start() {
        // Joining the parent's ToggleGroup keeps only one environment toggle on at a time.
        m_toggle.group = GetComponentInParent<ToggleGroup>();
    }

}
