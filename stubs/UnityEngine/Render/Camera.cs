// Stand-in for UnityEngine's Camera (plain: renders nothing; keeps its settings and projects points simply).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	/// <summary>
	/// A camera that draws nothing and keeps its settings, with a plain perspective projection for
	/// turning world points into screen points.
	/// </summary>
	public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

	public class Camera : Behaviour
	{
		readonly Dictionary<CameraEvent, List<CommandBuffer>> _buffers = new Dictionary<CameraEvent, List<CommandBuffer>>();

		// The first enabled camera tagged MainCamera among live objects, else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (var c in Object.FindObjectsOfType<Camera>())
				{
					if (!c.isActiveAndEnabled) continue;
					if (c.CompareTag("MainCamera")) return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		public float fieldOfView { get; set; } = 60f;
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture { get; set; }
		public DepthTextureMode depthTextureMode { get; set; }
		public Matrix4x4 projectionMatrix { get; set; } = Matrix4x4.identity;
		public int pixelWidth => Math.Max(1, (int)((targetTexture != null ? targetTexture.width : Screen.width) * rect.width));
		public int pixelHeight => Math.Max(1, (int)((targetTexture != null ? targetTexture.height : Screen.height) * rect.height));
		float aspect => (float)pixelWidth / pixelHeight;

		/// <summary>
		/// Resets to identity, unlike Unity, which returns to a projection built from the field of
		/// view.
		/// </summary>
		public void ResetProjectionMatrix() { projectionMatrix = Matrix4x4.identity; }

		public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
			if (!_buffers.TryGetValue(evt, out var list)) _buffers[evt] = list = new List<CommandBuffer>();
			list.Add(buffer);
		}

		public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
			if (_buffers.TryGetValue(evt, out var list)) list.Remove(buffer);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			// A plain perspective projection through the camera's transform.
			Vector3 p = transform.InverseTransformPoint(position);
			float z = Math.Abs(p.z) < 1e-6f ? 1e-6f : p.z, h = (float)Math.Tan(fieldOfView * Math.PI / 360.0) * z;
			return new Vector3((p.x / (h * aspect) * 0.5f + 0.5f) * pixelWidth, (p.y / h * 0.5f + 0.5f) * pixelHeight, p.z);
		}
	}
}
