// Stand-in for Unity's uGUI (UnityEngine.UI): Image, RawImage, Text and ScrollRect; they keep state, nothing is drawn.
namespace UnityEngine.UI
{
	public class Image : MonoBehaviour
	{
		public Color color = Color.white;
		public Sprite sprite;
	}

	public class RawImage : MonoBehaviour
	{
		public Texture texture;
	}

	public class Text : MonoBehaviour
	{
		public string text = "";
	}

	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content;

		// 0 puts content's left edge on the view's left edge, 1 its right edge on the view's right edge.
		public float horizontalNormalizedPosition {
			get {
				RectTransform view = GetComponent<RectTransform>();
				float over = Overflow(view);
				return over <= 0 ? 0 : (view.rect.xMin - content.localPosition.x - content.rect.xMin) / over;
			}
			set {
				RectTransform view = GetComponent<RectTransform>();
				Vector3 p = content.localPosition;
				p.x = view.rect.xMin - Mathf.Clamp01(value) * Mathf.Max(0, Overflow(view)) - content.rect.xMin;
				content.localPosition = p;
			}
		}

		float Overflow(RectTransform view) { return content.rect.width - view.rect.width; }
	}
}
