// Stand-in for UnityEngine's Renderer family (plain: keeps materials and settings; draws nothing).
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum MotionVectorGenerationMode { Camera, Object, ForceNoMotion }

	public class Renderer : Component
	{
		Material[] _shared = new Material[0];
		Material[] _instances;
		int _instFor; // the renderer the instances were made for (a clone makes its own)

		public bool enabled { get; set; } = true;
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
		public MotionVectorGenerationMode motionVectorGenerationMode { get; set; }
		public bool allowOcclusionWhenDynamic { get; set; } = true;

		public Material[] sharedMaterials
		{
			get => (Material[])_shared.Clone();
			set { _shared = (Material[])(value ?? new Material[0]).Clone(); _instances = null; }
		}

		public Material sharedMaterial
		{
			get => _shared.Length > 0 ? _shared[0] : null;
			set { if (_shared.Length == 0) _shared = new Material[1]; _shared[0] = value; _instances = null; }
		}

		// The renderer's own copies of its shared materials, made on first use as Unity does.
		public Material[] materials
		{
			get
			{
				if (_instances == null || _instFor != GetInstanceID())
				{
					_instFor = GetInstanceID();
					_instances = new Material[_shared.Length];
					for (int i = 0; i < _shared.Length; i++) _instances[i] = _shared[i] != null ? new Material(_shared[i]) : new Material((Shader)null);
					_shared = (Material[])_instances.Clone();
				}
				return (Material[])_instances.Clone();
			}
			set { sharedMaterials = value; _instances = (Material[])_shared.Clone(); _instFor = GetInstanceID(); }
		}

		// A renderer without materials gets a blank one on first use, so callers have one to set.
		public Material material
		{
			get { if (_shared.Length == 0) sharedMaterial = new Material((Shader)null); return materials[0]; }
			set { sharedMaterial = value; _instances = (Material[])_shared.Clone(); _instFor = GetInstanceID(); }
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer
	{
		public bool enableGPUInstancing { get; set; } = true;
	}

	public class LineRenderer : Renderer
	{
		Vector3[] points = new Vector3[0];
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public int positionCount { get => points.Length; set => Array.Resize(ref points, Math.Max(0, value)); }
		public void SetPosition(int index, Vector3 position) => points[index] = position;
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public void Clear() { }
	}
}
