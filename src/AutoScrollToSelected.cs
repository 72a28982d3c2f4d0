/*
 * Each frame, if the selected UI object lies under this ScrollRect, nudges the horizontal scroll
 * so that object's left or right edge moves back inside this object's rect. Each edge is taken
 * from the selected rect, moved to world space, then compared in this rect's local space. The
 * target scroll value is the edge's normalized x within the content.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

[RequireComponent(typeof(ScrollRect))]
public class AutoScrollToSelected: MonoBehaviour
{
    private ScrollRect m_scrollRect;
    private RectTransform m_rectTransform;

    protected virtual void Awake()
    {
        m_rectTransform = GetComponent<RectTransform>();
        m_scrollRect = GetComponent<ScrollRect>();
    }

    protected virtual void Update()
    {
        var selected = EventSystem.current.currentSelectedGameObject;
        if(selected != null && selected.transform.IsChildOf(m_rectTransform))
        {
            RectTransform selectedTransform = selected.GetComponent<RectTransform>();

            // Min
            Vector3 worldBounds = selectedTransform.TransformPoint(selectedTransform.rect.min);
            Vector3 localBounds = m_rectTransform.InverseTransformPoint(worldBounds);
            // Moves 20% of the way toward the target each frame, so scrolling eases over several
            // frames. Example: current 0.5 and target 0 give 0.4.
            if(localBounds.x < m_rectTransform.rect.min.x)
            {
                Vector3 contentBounds = m_scrollRect.content.InverseTransformPoint(worldBounds);
                m_scrollRect.horizontalNormalizedPosition =
                    Mathf.Lerp(m_scrollRect.horizontalNormalizedPosition,
                        Mathf.InverseLerp(m_scrollRect.content.rect.xMin,
                            m_scrollRect.content.rect.xMax,
                            contentBounds.x),
                        0.2f);
            }

            // Max
            worldBounds = selectedTransform.TransformPoint(selectedTransform.rect.max);
            localBounds = m_rectTransform.InverseTransformPoint(worldBounds);
            if(m_rectTransform.rect.max.x < localBounds.x)
            {
                Vector3 contentBounds = m_scrollRect.content.InverseTransformPoint(worldBounds);
                // Lerp from target to current at 0.8 is again a 20% step toward the target.
                // Example: current 0.5 and target 1 give 0.6.
                m_scrollRect.horizontalNormalizedPosition =
                    Mathf.Lerp(Mathf.InverseLerp(m_scrollRect.content.rect.xMin,
                            m_scrollRect.content.rect.xMax,
                            contentBounds.x),
                        m_scrollRect.horizontalNormalizedPosition,
                        0.8f);
            }
        }
    }
}
