using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Shared helper of the scene builders: objects, serialized fields by reflection, prefabs.
public static class SceneBuilder
{
	private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	public static GameObject Create(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
		}
		return go;
	}

	public static void Set(object target, string field, object value)
	{
		FieldInfo info = Find(target.GetType(), field);
		if (info == null)
		{
			throw new ArgumentException(target.GetType().Name + " has no field " + field);
		}
		info.SetValue(target, value);
	}

	public static T Get<T>(object target, string field)
	{
		FieldInfo info = Find(target.GetType(), field);
		if (info == null)
		{
			throw new ArgumentException(target.GetType().Name + " has no field " + field);
		}
		return (T)info.GetValue(target);
	}

	// GameObject fields of outside code (message receivers) are left alone.
	public static void FillReferences(Component component)
	{
		Fill(component, new List<Type>());
	}

	// An inactive root kept across scene loads; Instantiate copies it.
	public static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(go);
		return go;
	}

	private static FieldInfo Find(Type type, string field)
	{
		for (; type != null; type = type.BaseType)
		{
			FieldInfo info = type.GetField(field, Flags);
			if (info != null)
			{
				return info;
			}
		}
		return null;
	}

	private static IEnumerable<FieldInfo> SerializedFields(Type type)
	{
		for (; type != null && type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
		{
			foreach (FieldInfo info in type.GetFields(Flags))
			{
				if (!info.IsInitOnly && !info.IsDefined(typeof(NonSerializedAttribute), false) && (info.IsPublic || info.IsDefined(typeof(SerializeField), true)))
				{
					yield return info;
				}
			}
		}
	}

	private static void Fill(Component component, List<Type> chain)
	{
		chain.Add(component.GetType());
		foreach (FieldInfo info in SerializedFields(component.GetType()))
		{
			Type type = info.FieldType;
			object value = info.GetValue(component);
			// Set already; a destroyed object counts as unset, as in Unity.
			if (value != null && !(value is UnityEngine.Object && (UnityEngine.Object)value == null))
			{
				continue;
			}
			if (type == typeof(string))
			{
				info.SetValue(component, string.Empty);
			}
			else if (type.IsArray)
			{
				info.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
			}
			else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				info.SetValue(component, Activator.CreateInstance(type));
			}
			else if (type == typeof(GameObject) && info.DeclaringType.Assembly == typeof(SceneBuilder).Assembly)
			{
				info.SetValue(component, Create(ChildName(info), component.transform));
			}
			else if (type == typeof(Transform))
			{
				info.SetValue(component, Create(ChildName(info), component.transform).transform);
			}
			else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !chain.Contains(type))
			{
				GameObject child = Create(ChildName(info), component.transform);
				Component added = child.AddComponent(type);
				info.SetValue(component, added);
				Fill(added, chain);
			}
		}
		chain.RemoveAt(chain.Count - 1);
	}

	private static string ChildName(FieldInfo info)
	{
		return info.Name.TrimStart('_');
	}
}
