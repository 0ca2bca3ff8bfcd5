using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
	/// <summary>
	/// Fills what a scene leaves unset, as the editor's serialization would hold it: strings are "", arrays and lists
	/// empty; a null GameObject field gets a child named after the field (a prefab when the name says so); a null
	/// component field the scene's only instance of that type, else a child with that component; a TextAsset field
	/// the matching src/Resources file; art a blank placeholder.
	/// </summary>
	public static class Fill
	{
		private static readonly HashSet<object> filled = new HashSet<object>(ReferenceEqualityComparer.Instance);

		/// <summary>The plug-ins' components: their own fields are set by their callers, not by the scene.</summary>
		private static readonly Type[] plugins =
		{
			typeof(SpriteRoot), typeof(SpriteText), typeof(UIScrollList), typeof(UIManager), typeof(UIPanelManager), typeof(CameraFade),
			typeof(HTMLEngine.HtDevice), typeof(MegaShape), typeof(MegaShapeLoft), typeof(MegaLoftLayerBase), typeof(MegaWalkLoftSmooth),
			typeof(MegaShapeFollow), typeof(MegaPathFollow),
		};

		public static void Reset()
		{
			filled.Clear();
		}

		/// <summary>Every script on the live scene objects.</summary>
		public static void Scene()
		{
			foreach (GameObject o in Engine.AllObjects.ToList())
				Tree(o);
		}

		/// <summary>Every script in this object's subtree (prefabs too).</summary>
		public static void Tree(GameObject root)
		{
			foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>(true))
				Script(b);
		}

		public static void Script(MonoBehaviour script)
		{
			if (script == null || !filled.Add(script) || plugins.Any(p => p.IsInstanceOfType(script)))
				return;
			for (Type t = script.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
						continue;
					if (f.GetValue(script) is object value && !(value is Object unityObject && unityObject == null))
						continue;
					object made = Make(script, f);
					if (made != null)
						f.SetValue(script, made);
				}
			}
		}

		private static object Make(MonoBehaviour owner, FieldInfo f)
		{
			Type type = f.FieldType;
			if (type == typeof(string))
				return "";
			if (type.IsArray)
				return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(type);
			if (f.IsDefined(typeof(HideInInspector), false))
				return null;
			if (type == typeof(GameObject))
			{
				GameObject o = new GameObject(f.Name);
				if (f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
					Engine.MakePrefab(o);
				else
					o.transform.parent = owner.transform;
				return o;
			}
			if (type == typeof(TextAsset))
				return TextAssetFor(f.Name);
			if (typeof(Component).IsAssignableFrom(type))
				return ComponentFor(owner, f.Name, type);
			if (type == typeof(Material))
				return new Material(Shader.Find("Diffuse"));
			if (type == typeof(AudioClip))
				return AudioClip.Create(f.Name, 44100, 1, 44100, false, false);
			if (type == typeof(Texture2D) || type == typeof(Texture))
				return new Texture2D(4, 4);
			if (type.IsClass && type.IsSerializable && !typeof(Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
				return Activator.CreateInstance(type);
			return null;
		}

		private static Component ComponentFor(MonoBehaviour owner, string name, Type type)
		{
			Object[] existing = Object.FindObjectsOfType(type);
			if (existing.Length == 1)
				return (Component)existing[0];
			if (type.IsAbstract)
				type = type == typeof(Renderer) ? typeof(MeshRenderer) : type == typeof(Collider) ? typeof(BoxCollider) : null;
			if (type == null)
				return null;
			GameObject o = new GameObject(name);
			o.transform.parent = owner.transform;
			Component c = o.AddComponent(type);
			if (c is MonoBehaviour script)
				Script(script);
			return c;
		}

		/// <summary>The src/Resources file named like the field, less a "json" prefix.</summary>
		public static TextAsset TextAssetFor(string fieldName)
		{
			string name = fieldName.StartsWith("json") ? fieldName.Substring(4) : fieldName;
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
			string file = Directory.GetFiles(folder).FirstOrDefault(p => string.Equals(Path.GetFileNameWithoutExtension(p), name, StringComparison.OrdinalIgnoreCase));
			return file == null ? null : Resources.Load(Path.GetFileNameWithoutExtension(file), typeof(TextAsset)) as TextAsset;
		}
	}
}
