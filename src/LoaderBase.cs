/*
 * Injects a value, computed by the subclass's GetValue, into one public field or property of
 * DependantBehaviour by reflection during this component's Awake. The target is the single member
 * whose type can hold the value's runtime type, narrowed to one name when PropertyName is set.
 */
using System;
using System.Reflection;
using UnityEngine;

public abstract class LoaderBase : MonoBehaviour
{
    public MonoBehaviour DependantBehaviour;
    public String PropertyName;

    public void Reload()
    {
        if (DependantBehaviour == null)
            throw new ArgumentException("Dependant behaviour is missing.");

        // GetValue must return non-null, because the value's runtime type drives the member
        // search.
        object value = GetValue();
        Type valueType = value.GetType();

        /* Find dependant's fields of appropriate type */
        FieldInfo fieldInfo = null;
        PropertyInfo propertyInfo = null;
        int memberCount = 0;

        // With PropertyName null or empty, every compatible member counts; fields and properties
        // share one count.
        foreach (FieldInfo fi in DependantBehaviour.GetType().GetFields())
        {
            if (fi.FieldType.IsAssignableFrom(valueType))
            {
                if (PropertyName == null || PropertyName.Length == 0 || fi.Name == PropertyName)
                {
                    fieldInfo = fi;
                    memberCount++;
                }
            }
        }

        foreach (PropertyInfo pi in DependantBehaviour.GetType().GetProperties())
        {
            if (pi.PropertyType.IsAssignableFrom(valueType))
            {
                if (PropertyName == null || PropertyName.Length == 0 || pi.Name == PropertyName)
                {
                    propertyInfo = pi;
                    memberCount++;
                }
            }
        }

        if (memberCount == 0)
        {
            if (PropertyName == null || PropertyName.Length == 0)
                throw new ArgumentException("No field / property of type '" + valueType.Name + "' was found on specified behaviour.");
            else
                throw new ArgumentException("No field / property named '" + PropertyName + "' of type '" + valueType.Name + "' was found on a specified behaviour.");
        }

        // Two compatible members and no name filter, for example two public GameObject fields, end
        // here.
        if (memberCount > 1)
            throw new ArgumentException("Multiple properties / fields of type '" + valueType.Name + "' were found on a specified behaviour. Specify PropertyName.");

        if (fieldInfo != null)
            fieldInfo.SetValue(DependantBehaviour, value);
        else
            propertyInfo.SetValue(DependantBehaviour, value, null);
    }

    /// <summary>
    /// Unity does not order Awake across components, so the dependant should not rely on the value
    /// during its own Awake.
    /// </summary>
    void Awake()
    {
        Reload();
    }

    protected abstract object GetValue();
}
