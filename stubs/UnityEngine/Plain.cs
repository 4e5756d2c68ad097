// Stand-in for Unity's engine (UnityEngine): components and assets without behaviour (Camera, Renderer, Material, LensFlare, Animator, audio, Texture) and the attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity components, assets and attributes as plain fields and mostly empty methods.
	/// </summary>
	public class Camera : Behaviour { }

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] mats = { new Material() };
		bool own;

		// Like Unity, the first read gives this renderer its own copies of the materials.
		public Material[] materials
		{
			get
			{
				if (!own) { own = true; mats = Array.ConvertAll(mats, m => m == null ? null : new Material(m)); }
				return mats;
			}
			set { mats = value; own = true; }
		}
		public Material material { get { Material[] m = materials; return m.Length > 0 ? m[0] : null; } set { materials = new[] { value }; } }
		internal override void OnCloned() { own = false; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public Material() { objName = "Material"; }
		public Material(Material source)
		{
			objName = source.objName;
			color = source.color;
			floats = new Dictionary<string, float>(source.floats);
		}
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
	}

	public class LensFlare : Behaviour
	{
		public float brightness = 1f;
		public Color color = Color.white;
	}

	public enum AvatarIKHint { LeftKnee, RightKnee, LeftElbow, RightElbow }
	public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

	public class Animator : Behaviour
	{
		/// <summary>
		/// These IK setters do nothing in this stub, unlike Unity, where they set targets used in
		/// the IK pass.
		/// </summary>
		public void SetIKHintPositionWeight(AvatarIKHint hint, float value) { }
		public void SetIKHintPosition(AvatarIKHint hint, Vector3 hintPosition) { }
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
		public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Here isPlaying turns true even with no clip and stays true until Stop, unlike Unity,
		/// where it clears when playback ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public class Texture : Object { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
