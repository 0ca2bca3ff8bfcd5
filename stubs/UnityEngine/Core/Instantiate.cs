// Part of the engine loop stand-in: Object.Instantiate. A GameObject hierarchy is copied with its
// components: scripts get their serialized fields (public or [SerializeField]; arrays, List<T> and
// [Serializable] classes copied deeply) as Unity's serializer would, engine components are copied by
// InstantiateCopy. References to objects inside the copied hierarchy are pointed at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class Engine
	{
		static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (!original)
				throw new ArgumentException("The thing you want to instantiate is null.");
			GameObject source = original is Component ? ((Component)original).owner : original as GameObject;
			if (ReferenceEquals(source, null))
			{
				Object copy = original.InstantiateCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<MonoBehaviour> sources = new List<MonoBehaviour>(), copies = new List<MonoBehaviour>();
			building++;
			try
			{
				GameObject root = CopyTree(source, null, map, sources, copies);
				root.name = source.name + "(Clone)";
				root.transform.localPositionValue = placed ? position : source.transform.position;
				root.transform.localRotationValue = placed ? rotation : source.transform.rotation;
				for (int i = 0; i < copies.Count; i++)
					CopyFields(sources[i], copies[i], SerializedFields(sources[i].GetType(), typeof(MonoBehaviour)), map, 0);
			}
			finally
			{
				building--;
			}
			if (building == 0)
				foreach (MonoBehaviour b in copies)
					Activate(b);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map, List<MonoBehaviour> sources, List<MonoBehaviour> copies)
		{
			GameObject go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			go.activeSelfFlag = source.activeSelfFlag;
			Transform t = go.transform, st = source.transform;
			map[source] = go;
			map[st] = t;
			t.localPositionValue = st.localPositionValue;
			t.localRotationValue = st.localRotationValue;
			t.localScaleValue = st.localScaleValue;
			if (parent != null)
			{
				t.parentTransform = parent;
				parent.children.Add(t);
			}
			foreach (Component c in source.components)
			{
				if (c is Transform)
					continue;
				Component copy;
				if (c is MonoBehaviour script)
				{
					MonoBehaviour s = (MonoBehaviour)Activator.CreateInstance(c.GetType(), true);
					s.enabledFlag = script.enabledFlag;
					sources.Add(script);
					copies.Add(s);
					behaviours.Add(s);
					copy = s;
				}
				else
				{
					copy = (Component)c.InstantiateCopy();
				}
				copy.owner = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.children)
				CopyTree(child.owner, t, map, sources, copies);
			return go;
		}

		/// <summary>The fields Unity serializes, from type up to (not including) stop.</summary>
		static FieldInfo[] SerializedFields(Type type, Type stop)
		{
			FieldInfo[] found;
			if (serializedFields.TryGetValue(type, out found))
				return found;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Serialized(f.FieldType))
						list.Add(f);
			found = list.ToArray();
			serializedFields[type] = found;
			return found;
		}

		static bool Serialized(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && SerializedElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return SerializedElement(t.GetGenericArguments()[0]);
			return SerializedElement(t);
		}

		static bool SerializedElement(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray || t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t))
				return false;
			if (t.Assembly == typeof(Engine).Assembly)
				return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
		}

		static void CopyFields(object source, object target, FieldInfo[] fields, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in fields)
				f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
		}

		static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			// A null field stays null in the copy. Unity's serializer does not keep null for a
			// field whose type is a [Serializable] class, so in Unity the clone's field holds a
			// new default instance instead.
			if (value == null)
				return null;
			if (value is Object)
			{
				object mapped;
				return map.TryGetValue(value, out mapped) ? mapped : value;
			}
			Type t = value.GetType();
			if (t.IsValueType || value is string)
				return value;
			if (t.IsArray)
			{
				Array array = (Array)value;
				Type element = t.GetElementType();
				if (element.IsValueType || element == typeof(string))
					return array.Clone();
				Array copy = Array.CreateInstance(element, array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
				return copy;
			}
			if (value is IList && t.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					copy.Add(CopyValue(item, map, depth));
				return copy;
			}
			if (t.Assembly == typeof(Engine).Assembly)
				return memberwiseClone.Invoke(value, null);
			if (depth >= 7)
				return null;
			object instance = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true)
				: RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(value, instance, SerializedFields(t, typeof(object)), map, depth + 1);
			return instance;
		}
	}
}
