// Stand-in for the Unity engine (UnityEngine): Instantiate, cloning a hierarchy and remapping references into the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050

namespace UnityEngine
{
	// Copies what Unity's serializer would: for the game's types public and [SerializeField] fields (others keep
	// their initial values); for stand-in types every field not marked [NonSerialized]. References to objects
	// inside the cloned hierarchy point at their clones.
	internal static class Cloner
	{
		static readonly Assembly s_Engine = typeof(Object).Assembly;
		static readonly object s_Skip = new object();

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (Object.Dead(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
			if (srcGo == null)
			{
				var copy = (Object)New(original.GetType());
				CopyFields(original, copy, map, 0);
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}
			GameObject root;
			Engine.Deferred++;
			try
			{
				root = CloneTree(srcGo, map);
				root.m_Name = srcGo.m_Name + "(Clone)";
				foreach (var pair in map)
				{
					if (pair.Key is Component)
					{
						CopyFields(pair.Key, pair.Value, map, 0);
					}
				}
				var t = root.m_Transform;
				// When a parent is given, the position and rotation are not applied, while Unity's
				// Instantiate with a parent, a position and a rotation places the clone at that
				// world position.
				if (parent != null)
				{
					t.SetParent(parent, false);
				}
				else if (position.HasValue)
				{
					t.m_LocalPosition = position.Value;
					t.localRotation = rotation.Value;
				}
				else
				{
					t.m_LocalPosition = srcGo.m_Transform.position;
					t.m_LocalRotation = srcGo.m_Transform.rotation;
				}
			}
			finally
			{
				Engine.Deferred--;
			}
			Engine.WakeTree(root);
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.m_Name, src.m_Transform is RectTransform);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			map[src] = go;
			map[src.m_Transform] = go.m_Transform;
			foreach (var c in src.m_Components)
			{
				if (!(c is Transform))
				{
					var n = (Component)New(c.GetType());
					go.Attach(n);
					map[c] = n;
					Engine.Added(n);
				}
			}
			foreach (var child in src.m_Transform.m_Children)
			{
				var cc = CloneTree(child.m_GameObject, map);
				cc.m_Transform.m_Parent = go.m_Transform;
				go.m_Transform.m_Children.Add(cc.m_Transform);
			}
			return go;
		}

		static object New(Type t)
		{
			try
			{
				return Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(t);
			}
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				var engine = t.Assembly == s_Engine;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || (!engine && (f.IsInitOnly || !(f.IsPublic || IsSerializeField(f)))))
					{
						continue;
					}
					var v = CopyValue(f.GetValue(src), map, engine, depth);
					if (v != s_Skip)
					{
						f.SetValue(dst, v);
					}
				}
			}
		}

		static bool IsSerializeField(FieldInfo f)
		{
			foreach (var a in f.GetCustomAttributesData())
			{
				if (a.AttributeType.Name == "SerializeField")
				{
					return true;
				}
			}
			return false;
		}

		static object CopyValue(object v, Dictionary<object, object> map, bool engine, int depth)
		{
			if (v == null)
			{
				return null;
			}
			if (v is Object o)
			{
				return map.TryGetValue(o, out var m) ? m : o;
			}
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string)
			{
				return v;
			}
			if (v is Delegate || depth > 7)
			{
				return s_Skip;
			}
			var system = t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal);
			if (t.IsValueType)
			{
				if (!system)
				{
					CopyFields(v, v, map, depth + 1);
				}
				return v;
			}
			if (v is Array a && t.GetArrayRank() == 1)
			{
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (var i = 0; i < a.Length; i++)
				{
					var e = CopyValue(a.GetValue(i), map, engine, depth + 1);
					n.SetValue(e == s_Skip ? a.GetValue(i) : e, i);
				}
				return n;
			}
			if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (var item in list)
				{
					var e = CopyValue(item, map, engine, depth + 1);
					n.Add(e == s_Skip ? item : e);
				}
				return n;
			}
			if (v is IDictionary dict && engine && t.GetConstructor(Type.EmptyTypes) != null)
			{
				var n = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in dict)
				{
					var c = CopyValue(e.Value, map, engine, depth + 1);
					n[e.Key] = c == s_Skip ? e.Value : c;
				}
				return n;
			}
			if (!system && ((t.Attributes & TypeAttributes.Serializable) != 0 || t.Assembly == s_Engine))
			{
				var n = New(t);
				CopyFields(v, n, map, depth + 1);
				return n;
			}
			return engine ? v : s_Skip;
		}
	}
}
