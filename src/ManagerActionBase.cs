/*
 * Lets UI events call a method named by MethodName on a manager instance that each subclass
 * supplies, looked up by reflection on every call. Action calls it with no argument, the typed
 * Action overloads pass one argument, and ValueChanged passes a string, optionally parsed to an
 * int first.
 */
using UnityEngine;
using System;
using System.Reflection;

public abstract class ManagerActionBase : MonoBehaviour
{
    public string MethodName;
    
    public bool ConvertToInt;

    public void Action()
    {
        var instance = GetInstanceObject();
        var type = instance.GetType();
        // GetMethod with only a name finds public methods, and throws when that name is
        // overloaded.
        var method = type.GetMethod(MethodName);
        method.Invoke(instance, new object[]{});
    }
    
    public abstract System.Object GetInstanceObject();
    
    public void ActionObject(object value)
    {
        var instance = GetInstanceObject();
        var type = instance.GetType();
        var method = type.GetMethod(MethodName);
        method.Invoke(instance, new object[]{value});
    }
    
    /// <summary>
    /// Each typed overload passes its value, boxed as that type, through ActionObject.
    /// </summary>
    public void ActionStr(string value)
    {
        ActionObject(value);
    }
    
    public void ActionFloat(float value)
    {
        ActionObject(value);
    }
    
    public void ActionInt(int value)
    {
        ActionObject(value);
    }
    
    public void ActionBool(bool value)
    {
        ActionObject(value);
    }
    
    public void ValueChanged(string value)
    {
        var instance = GetInstanceObject();
        var type = instance.GetType();
        var method = type.GetMethod(MethodName);
        // Text that is not a valid int, e.g. "abc" or "99999999999", is dropped without calling
        // the method.
        if (ConvertToInt)
        {
            try
            {
                int intValue = Int32.Parse(value);
                method.Invoke(instance, new object[]{intValue});
            }
            catch (FormatException)
            {
                return;
            }
            catch (OverflowException)
            {
                return;
            }
            return;
        }
        method.Invoke(instance, new object[]{value});
    }
    
    void TestMethod()
    {
        var instance = GetInstanceObject();
        var type = instance.GetType();
        var method = type.GetMethod(MethodName);
    }

	void Start()
    {
        TestMethod();
    }
}
