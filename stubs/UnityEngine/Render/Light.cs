// Stand-in for UnityEngine's Light, Projector, RenderSettings and Graphics (plain: keeps settings; lights and draws nothing).
using UnityEngine.Rendering;

namespace UnityEngine
{
	/// <summary>
	/// Lights, projectors, render settings and draw calls that keep their settings and render
	/// nothing.
	/// </summary>
	public enum LightType { Spot, Directional, Point, Area }

	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
		public float intensity { get; set; } = 1f;
		public int cullingMask { get; set; } = -1;
	}

	public class Projector : Behaviour
	{
		public Material material { get; set; }
		public float farClipPlane { get; set; } = 100f;
		public float orthographicSize { get; set; } = 10f;
	}

	public static class RenderSettings
	{
		public static Material skybox { get; set; }
		public static Light sun { get; set; }
		public static AmbientMode ambientMode { get; set; }
		public static Color ambientSkyColor { get; set; }
		public static DefaultReflectionMode defaultReflectionMode { get; set; }
		public static float reflectionIntensity { get; set; } = 1f;
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
	}
}
