// Stand-in for UnityEngine.U2D's SpriteAtlas (plain: no art; a blank sprite of the asked name).
using System.Collections.Generic;

namespace UnityEngine.U2D
{
	public class SpriteAtlas : Object
	{
		readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

		public Sprite GetSprite(string name)
		{
			if (name == null) return null;
			if (!sprites.TryGetValue(name, out var s)) sprites[name] = s = Sprite.Create(null, new Rect(0f, 0f, 0f, 0f), new Vector2(0.5f, 0.5f));
			s.name = name;
			return s;
		}
	}
}
