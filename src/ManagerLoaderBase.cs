/*
 * Supplies LoaderBase with a value read from the manager object that subclasses return from
 * GetManager. The value comes from a public property, field or parameterless method named
 * ManagerPropertyName, tried in that order.
 */
using System;
using System.Reflection;
using UnityEngine;

public abstract class ManagerLoaderBase : LoaderBase
{
    public String ManagerPropertyName;
    public Boolean ConvertToString;

    private object GetValue_()
    {
        /* Get Manager */
        object manager = GetManager();
        Type managerType = manager.GetType();

        /* Get it's property, field or method value*/
        PropertyInfo managerProperty = managerType.GetProperty(ManagerPropertyName);
        if (managerProperty != null)
            return managerProperty.GetValue(manager, null);

        FieldInfo managerField = managerType.GetField(ManagerPropertyName);
        if (managerField != null)
            return managerField.GetValue(manager);

        MethodInfo managerMethod = managerType.GetMethod(ManagerPropertyName);
        if (managerMethod != null)
            return managerMethod.Invoke(manager, new object[] { });

        throw new ArgumentException("Could not find property or field named '" + ManagerPropertyName + "' on the manager object");
    }

    protected override object GetValue()
    {
        object value = GetValue_();

        // Turns the value into text for string targets, e.g. an int 3 becomes 3 as a string; a
        // null value throws here.
        if (ConvertToString)
            value = value.ToString();

        return value;
    }

    protected abstract object GetManager();
}
