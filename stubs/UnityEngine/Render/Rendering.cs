// Stand-in for UnityEngine.Rendering (plain: a command buffer records nothing and nothing is drawn).
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
	public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 4 }
	public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
	public enum DefaultReflectionMode { Skybox, Custom }
	public enum CameraEvent { BeforeImageEffects = 12, AfterImageEffects = 13, AfterEverything = 14 }
	public enum BuiltinRenderTextureType { CurrentActive = 1, CameraTarget = 2 }

	// A render target: a built-in one, a temporary id or a texture (nothing is drawn, so none is kept).
	public struct RenderTargetIdentifier
	{
		public RenderTargetIdentifier(Texture texture) { }
		public static implicit operator RenderTargetIdentifier(int nameID) => default;
		public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => default;
	}

	public class CommandBuffer
	{
		public string name { get; set; } = "";
		public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter) { }
		public void ReleaseTemporaryRT(int nameID) { }
		public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) { }
		public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat) { }
		public void SetGlobalVector(string name, Vector4 value) { }
		public void Release() { }
	}
}
