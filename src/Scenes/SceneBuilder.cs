using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Shared helper of the scene builders: objects, serialized fields by reflection, prefabs, rows and labels.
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
		Find(target, field).SetValue(target, value);
	}

	public static T Get<T>(object target, string field)
	{
		return (T)Find(target, field).GetValue(target);
	}

	// Sets the fields of name/value pairs.
	public static void SetFields(object target, params object[] fields)
	{
		for (int i = 0; i < fields.Length; i += 2)
		{
			Set(target, (string)fields[i], fields[i + 1]);
		}
	}

	// A new object under parent holding T: fields set from name/value pairs, the rest filled.
	public static T Add<T>(Transform parent, string name, bool active, params object[] fields) where T : Component
	{
		T component = Create(name, parent).AddComponent<T>();
		SetFields(component, fields);
		FillReferences(component);
		component.gameObject.SetActive(active);
		return component;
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

	// A list row prefab; its collider's size spaces the rows.
	public static T Row<T>(string name, float width, float height) where T : Component
	{
		GameObject go = Prefab(name);
		go.AddComponent<Collider>().size = new Vector3(width, height, 0.1f);
		T row = go.AddComponent<T>();
		FillReferences(row);
		return row;
	}

	public static UILabel Label(Transform parent, string name, string key)
	{
		UILabel label = Create(name, parent).AddComponent<UILabel>();
		label.text = Localization.Localize(key);
		return label;
	}

	// Moves what one field holds under what another holds (a list under its panel, a button in its group).
	public static void Under(Component owner, string field, string parentField)
	{
		TransformOf(Get<object>(owner, field)).parent = TransformOf(Get<object>(owner, parentField));
	}

	// A button (or group) field gets a label with the key as its text.
	public static void Button(Component owner, string field, string key)
	{
		Label(TransformOf(Get<object>(owner, field)), "Text", key);
	}

	// A button: NGUI's UIButtonMessage on the object sends the function to the target (to the button itself when null).
	public static void Wire(object button, object target, string function)
	{
		UIButtonMessage message = TransformOf(button).gameObject.AddComponent<UIButtonMessage>();
		message.target = target == null ? null : TransformOf(target).gameObject;
		message.functionName = function;
	}

	// The button that a field holds.
	public static void WireField(Component owner, string field, object target, string function)
	{
		Wire(Get<object>(owner, field), target, function);
	}

	// A new button under parent.
	public static GameObject WireNew(Transform parent, string name, object target, string function)
	{
		GameObject button = Create(name, parent);
		Wire(button, target, function);
		return button;
	}

	public static Transform TransformOf(object value)
	{
		return value is GameObject ? ((GameObject)value).transform : ((Component)value).transform;
	}

	private static FieldInfo Find(object target, string field)
	{
		for (Type type = target.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo info = type.GetField(field, Flags);
			if (info != null)
			{
				return info;
			}
		}
		throw new ArgumentException(target.GetType().Name + " has no field " + field);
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
