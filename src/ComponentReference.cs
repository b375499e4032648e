using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Fills the fields marked [ComponentReference] and [ComponentReferenceList] of a component, or of an
/// AI state through its GameObject, from the components on that object. Private fields of base
/// classes are filled too. A missing component leaves a single reference null; a list is always a
/// typed array, empty when nothing matches. Calling it again refreshes the fields.
/// </summary>
public static class ComponentReference
{
	private const BindingFlags DeclaredFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	public static void Init(object owner)
	{
		GameObject host = GetHost(owner);
		if (host == null)
			return;

		for (Type type = owner.GetType(); type != null && type != typeof(object); type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(DeclaredFields))
			{
				if (field.IsDefined(typeof(ComponentReferenceAttribute), false))
				{
					Component component = host.GetComponent(field.FieldType);
					field.SetValue(owner, component == null ? null : component);
					continue;
				}
				var list = (ComponentReferenceListAttribute)Attribute.GetCustomAttribute(field, typeof(ComponentReferenceListAttribute), false);
				if (list != null)
				{
					Type elementType = field.FieldType.GetElementType();
					Component[] found = list.InChildren ? host.GetComponentsInChildren(elementType) : host.GetComponents(elementType);
					Array array = Array.CreateInstance(elementType, found.Length);
					Array.Copy(found, array, found.Length);
					field.SetValue(owner, array);
				}
			}
		}
	}

	private static GameObject GetHost(object owner)
	{
		var component = owner as Component;
		if (component != null)
			return component.gameObject;
		var state = owner as IntelligenceStateBase;
		return state != null ? state.GameObject : null;
	}
}

/// <summary>
/// Marks a field that ComponentReference.Init fills with GetComponent of the field's type.
/// NotNull and Optional document intent only: a missing component leaves the field null either way.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ComponentReferenceAttribute : Attribute
{
	public ComponentReferenceAttribute()
	{
		NotNull = true;
	}

	public bool NotNull { get; set; }

	public bool Optional { get; set; }
}

/// <summary>
/// Marks an array field that ComponentReference.Init fills with every matching component of the
/// object, or of the object and its children when InChildren is set.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ComponentReferenceListAttribute : Attribute
{
	public bool InChildren { get; set; }
}
