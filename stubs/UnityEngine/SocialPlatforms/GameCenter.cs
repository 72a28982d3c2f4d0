// Stand-in for Unity's UnityEngine.SocialPlatforms(.GameCenter): src/ only imports the namespaces, so each holds one empty type.
namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform { }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform : ISocialPlatform { }
}
