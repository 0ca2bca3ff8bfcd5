using System;
using UnityEngine;

namespace Player
{
	/// <summary>Small helpers the scene builders share: objects, controls, texts, cameras and prefabs.</summary>
	public static class Kit
	{
		public static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
		{
			GameObject o = new GameObject(name);
			if (parent != null)
				o.transform.parent = parent;
			o.transform.localPosition = new Vector3(x, y, z);
			return o;
		}

		/// <summary>A child object named name that holds a T.</summary>
		public static T Add<T>(string name, Transform parent = null) where T : Component
		{
			return Obj(name, parent).AddComponent<T>();
		}

		/// <summary>A control whose tap calls method on script.</summary>
		public static T Control<T>(string name, Transform parent, MonoBehaviour script = null, string method = "") where T : AutoSpriteControlBase
		{
			T control = Add<T>(name, parent);
			control.gameObject.layer = LayerMask.NameToLayer("GUI");
			control.scriptWithMethodToInvoke = script;
			control.methodToInvoke = method;
			return control;
		}

		public static UIButton Button(string name, Transform parent, MonoBehaviour script = null, string method = "")
		{
			return Control<UIButton>(name, parent, script, method);
		}

		/// <summary>Places the sprite at x, y (its z kept) with that size, as the editor's scene lays it out.</summary>
		public static T At<T>(this T sprite, float x, float y, float w, float h) where T : SpriteRoot
		{
			sprite.transform.localPosition = new Vector3(x, y, sprite.transform.localPosition.z);
			sprite.SetSize(w, h);
			return sprite;
		}

		/// <summary>A control with its sprite's renderer (the scripts switch it), size and place, whose tap calls method on script.</summary>
		public static T Sprite<T>(string name, Transform parent, float x, float y, float w = 64f, float h = 64f, MonoBehaviour script = null, string method = "", float z = 0f) where T : AutoSpriteControlBase
		{
			T control = Control<T>(name, parent, script, method);
			control.gameObject.AddComponent<MeshRenderer>();
			control.transform.localPosition = new Vector3(x, y, z);
			control.SetSize(w, h);
			return control;
		}

		public static UIButton Sprite(string name, Transform parent, float x, float y, float w = 64f, float h = 64f, MonoBehaviour script = null, string method = "", float z = 0f)
		{
			return Sprite<UIButton>(name, parent, x, y, w, h, script, method, z);
		}

		/// <summary>A centred text with its renderer, just in front of the sprites at its place.</summary>
		public static SpriteText Label(string name, Transform parent, float x, float y, string text = "")
		{
			SpriteText label = Text(name, parent, text);
			label.gameObject.AddComponent<MeshRenderer>();
			label.transform.localPosition = new Vector3(x, y, -1f);
			label.characterSize = 32f;
			label.anchor = SpriteText.Anchor_Pos.Middle_Center;
			return label;
		}

		/// <summary>An audio source with a silent clip of that length.</summary>
		public static AudioSource Sound(string name, Transform parent, float seconds, bool loop = false)
		{
			AudioSource source = Add<AudioSource>(name, parent);
			source.clip = AudioClip.Create(name, (int)(seconds * 22050), 1, 22050, false, false);
			source.loop = loop;
			source.playOnAwake = false;
			return source;
		}

		public static SpriteText Text(string name, Transform parent, string text = "")
		{
			SpriteText t = Add<SpriteText>(name, parent);
			t.characterSize = 30f;
			t.Text = text;
			return t;
		}

		/// <summary>A blank placeholder with a renderer (the editor's quad with a material).</summary>
		public static GameObject Quad(string name, Transform parent = null)
		{
			GameObject o = Obj(name, parent);
			o.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
			return o;
		}

		public static Camera Camera(string name, bool orthographic, string tag = "Untagged", Transform parent = null)
		{
			Camera c = Add<Camera>(name, parent);
			c.tag = tag;
			c.orthographic = orthographic;
			c.orthographicSize = 360f;
			return c;
		}

		/// <summary>An object out of the scene, built by build, with its unset fields filled.</summary>
		public static GameObject Prefab(string name, Action<GameObject> build = null)
		{
			GameObject prefab = null;
			Engine.Build(() =>
			{
				prefab = new GameObject(name);
				if (build != null)
					build(prefab);
				Fill.Tree(prefab);
				Engine.MakePrefab(prefab);
			});
			return prefab;
		}
	}
}
