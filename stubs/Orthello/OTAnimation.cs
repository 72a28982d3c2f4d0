// Stand-in for the Orthello 2D plug-in (OT): animations of framesets over blank frame containers.
using UnityEngine;

// A frameset shows container frames startFrame..endFrame; the default is 8 frames (0..7).
[System.Serializable]
public class OTAnimationFrameset
{
	public string name;
	public OTContainer container;
	public int startFrame, endFrame = 7;
	internal OTAnimation owner;

	internal int frameCount { get { return Mathf.Max(0, endFrame - startFrame + 1); } }
	public float singleDuration { get { return frameCount / (owner != null ? owner.fps : OTAnimation.DefaultFps); } }
}

// Every frame of an animation lasts 1/fps seconds; duration is the time of all its framesets in a row.
// Animations register themselves by name when they wake (OT.AnimationByName).
public class OTAnimation : MonoBehaviour
{
	public const float DefaultFps = 30;
	public OTAnimationFrameset[] framesets = new OTAnimationFrameset[0];
	public float fps = DefaultFps;

	int FrameCount() {
		int n = 0;
		foreach (var fs in framesets) n += fs.frameCount;
		return n;
	}

	public float duration {
		get { return FrameCount() / fps; }
		set { if (value > 0 && FrameCount() > 0) fps = FrameCount() / value; }
	}

	public OTAnimationFrameset GetFrameset(string name) {
		foreach (var fs in framesets)
			if (fs.name == name) { fs.owner = this; return fs; }
		return null;
	}

	void Awake() { OT.RegisterAnimation(this); }
}

// Containers register themselves by name when they wake (OT.ContainerByName). Frames are blank;
// a plain container's frames are 1 x 1 in a 1 x 1 image.
public class OTContainer : MonoBehaviour
{
	public class Frame
	{
		public Vector2 size, imageSize;
	}

	public virtual Frame GetFrame(int index) { return new Frame { size = Vector2.one, imageSize = Vector2.one }; }

	protected virtual void Awake() { OT.RegisterContainer(this); }
}

public class OTSpriteSheet : OTContainer
{
	public Texture texture;
	public Vector2 sheetSize, framesXY, frameSize;

	public override Frame GetFrame(int index) {
		Vector2 f = frameSize.x > 0 && frameSize.y > 0 ? frameSize : Vector2.one;
		Vector2 s = sheetSize.x > 0 && sheetSize.y > 0 ? sheetSize : new Vector2(f.x * Mathf.Max(1, framesXY.x), f.y * Mathf.Max(1, framesXY.y));
		return new Frame { size = f, imageSize = s };
	}
}
