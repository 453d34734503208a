/*
 * Wraps a reflected call on a Unity Component so it can be saved as data and run later. An
 * MEAction stores a method signature string, or a property name, plus an array of ParamData. On
 * first use, Init turns that text back into a MethodInfo or PropertyInfo on the component's type.
 * The Execute and Get*Value members then invoke it with the stored arguments and convert the
 * result. ParamData keeps each argument in one of several typed fields, and its typeName says
 * which field is live.
 */
using UnityEngine;
using System.Reflection;
using System.Collections.Generic;
using System;

[Serializable]
public class MEAction
{
    /// <summary>
    /// DeclaredOnly limits Init's method search to members declared on the component's own concrete
    /// type, not inherited ones.
    /// </summary>
    public static BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly | BindingFlags.InvokeMethod;

    public Component component;

    /// <summary>
    /// When true, m_signature holds a property name and the resolved method is that property's
    /// getter.
    /// </summary>
    [SerializeField]
    protected bool m_isProperty = false;
    public bool IsProperty { get { return m_isProperty; } }

    /// <summary>
    /// The reflection handles are not serialized, so after loading they are null and Init rebuilds
    /// them from m_signature and m_isProperty.
    /// </summary>
    [NonSerialized]
    protected MethodInfo m_method;

    [NonSerialized]
    protected PropertyInfo m_property;

    /// <summary>
    /// For methods this is MethodInfo.ToString(), for example "Void Jump(Single)". Init must match
    /// that text exactly, so a renamed method or a changed parameter list stops it from resolving.
    /// </summary>
    [SerializeField]
    protected string m_signature = string.Empty;

    [SerializeField]
    public ParamData[] valueParams;

    [SerializeField]
    bool m_init = false;

    //---------- Constructor
    public MEAction()
    {

    }

    public MEAction(Component a_component)
    {
        component = a_component;
    }

    /// <summary>
    /// Array assignment means the copy and the source share the same ParamData objects, so editing
    /// an argument through one action is seen by the other.
    /// </summary>
    public MEAction(MEAction a_action)
    {
        if (a_action != null)
        {
            this.component     = a_action.component;
            this.m_signature   = a_action.m_signature;
            this.m_isProperty  = a_action.m_isProperty;
            this.m_method      = a_action.m_method;
            this.m_property    = a_action.m_property;
            this.valueParams   = a_action.valueParams;
        }
    }

    //---------- Functions

    private void Init()
    {
        if ((method == null) && (component != null))
        {
            if (m_isProperty)
            {
                m_property = component.GetType().GetProperty(m_signature);
                if (m_property == null)
                {
                    Debug.Log(m_signature + " didn't return any property on " + component.GetType().Name);
                }
                else
                {
                    if (m_property.CanRead)
                    {
                        m_method = m_property.GetGetMethod();
                    }
                }
            }
            else
            {
                foreach (MethodInfo mi in component.GetType().GetMethods(bindingFlags))
                {
                    if (mi.ToString() == m_signature)
                    {
                        m_method = mi;
                        break;
                    }
                }
            }
            if (method == null)
            {
                MEConsole.Log("MEngine | Method not found on " + component.name + "." + component.GetType() + " ::: " + m_signature, false);
            }
        }
        // Rebuilds the arguments only when their count no longer matches the method, so values
        // that are still valid survive a reload.
        if (!IsProperty && method != null)
        {
            if ((valueParams == null) || (valueParams.Length != method.GetParameters().Length))
            {
                ResetParams();
            }
        }

        m_init = true;
    }

    public MethodInfo method
    {
        get { return m_method; }
        // Strips the first four characters to test for an accessor. For example, "get_Health"
        // gives "Health", and if the component has that property the action becomes a property
        // action instead of storing the method's signature. A null component throws here.
        set 
        {
            m_method = value;

            if (m_method != null)
            {
                string propertyName = method.Name.Length >= 4 ? method.Name.Substring(4) : string.Empty;
                if (component.GetType().GetProperty(propertyName) != null)
                {
                    property = component.GetType().GetProperty(propertyName);
                    Debug.Log("This method (" + method.Name + ") belong to property : " + property.Name);
                }
                else
                {
                    m_signature = m_method.ToString();
                }
            }
            else
            {
                m_signature = string.Empty;
            }
            Init();
        }
    }

    public PropertyInfo property
    {
        get { return m_property; }
        set 
        { 
            m_property = value;
            if (m_property != null)
            {
                m_signature = m_property.Name;
                m_isProperty = true;
            }
            else
            {
                m_signature = string.Empty;
            }
            Init();

        }
    }

    public string methodSignature
    {
        get
        {
            return m_signature;
        }
    }

    /// <summary>
    /// True only after Init has run and a member resolved; a failed lookup still sets m_init, so
    /// this stays false.
    /// </summary>
    public bool isInit { get { return m_init && method != null; } }

    /// <summary>
    /// Builds a fresh object array in parameter order from each ParamData.value. valueParams must
    /// be non-null.
    /// </summary>
    public object[] valueParamListObject
    {
        get
        {
            object[] listObject = new object[valueParams.Length];

            for (int i = 0; i < listObject.Length; i++)
            {
                listObject[i] = valueParams[i].value;
            }

            return listObject;
        }
    }

    /// <summary>
    /// Sets only the first argument whose stored type name equals a_type.ToString(). With two int
    /// parameters, only the first one changes. An unmatched type changes nothing.
    /// </summary>
    public void AddParamValue(Type a_type, object a_value)
    {
        if (!m_init || valueParams == null)
            Init();

        for (int i = 0; i < valueParams.Length; i++)
        {
            if (valueParams[i].typeName == a_type.ToString())
            {
                valueParams[i].value = a_value;
                return;
            }
        }
    }

    #region EXECUTE FUNCTIONS
	/// <summary>
	/// Any return value is discarded; use the Get*Value methods to read one.
	/// </summary>
	public void ExecuteMethod()
	{
		if(method == null)
			Init();

        if (method != null)
        {
            method.Invoke(component, bindingFlags, null, valueParamListObject, null);
        }
	}
	
	/// <summary>
	/// A bool result is returned as is, and an int result is true only when positive: 3 gives true,
	/// and 0 or -1 give false. Any other return type, or a null result, gives false.
	/// </summary>
	public bool GetBoolValue()
	{
		if(method == null || valueParams == null)
			Init();
            
        bool result = false;
        
		if(method != null)
        {
            object returnObject;
            if (method.GetParameters().Length == 0)
			{
				returnObject = method.Invoke(component, null);
			}
			else
			{
				returnObject = method.Invoke(component, valueParamListObject);
			}

            if (returnObject != null)
            {
                if (method.ReturnType == typeof(bool))
                {
                    result = (bool)returnObject;
                }
                else if (method.ReturnType == typeof(int))
                {
                    result = (int)returnObject > 0;
                }
            }
        }

        return result;
	}
	
	/// <summary>
	/// The result is converted to a string and passed through METext.GetText, so a returned text
	/// name comes back as its localised text. A returned string that is not a known name passes
	/// through unchanged.
	/// </summary>
	public string GetStringValue()
	{
		if(method == null || valueParams == null)
			Init();
    
		string result = string.Empty;
		
		if(method != null)
		{
			if(method.GetParameters().Length == 0)
			{
				result += METext.GetText(Convert.ToString(method.Invoke(component, null)));
			}
			else if(method.ReturnType != typeof(void))
			{
				result += METext.GetText(Convert.ToString(method.Invoke(component, valueParamListObject)));
			}
			else
			{
				method.Invoke(component, valueParamListObject);
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// The return value is unboxed straight to int, so the target must return exactly int, or the
	/// cast throws.
	/// </summary>
	public int GetIntValue()
	{
		if(method == null || valueParams == null)
			Init();
            
        int result = 0;
		  
		if(method != null)
		{
			if(method.GetParameters().Length == 0)
			{
				result = (int)method.Invoke(component, null);
			}
			else
			{
				result = (int)method.Invoke(component, valueParamListObject);
			}
		}
		
        return result;
	}
	
	/// <summary>
	/// Like GetIntValue, this needs a method that returns exactly float.
	/// </summary>
	public float GetFloatValue()
	{
		if(method == null || valueParams == null)
			Init();
            
        float result = 0.0f;
		  
		if(method != null)
		{
			if(method.GetParameters().Length == 0)
			{
				result = (float)method.Invoke(component, null);
			}
			else
			{
				result = (float)method.Invoke(component, valueParamListObject);
			}
		}
        return result;
	}
	
	public Rect GetRectValue()
	{
		if(method == null || valueParams == null)
			Init();
            
		Rect result = new Rect();

        // Invokes only when the return type fits Rect; otherwise an all-zero Rect comes back and
        // the method is never called.
        if (method != null && typeof(Rect).IsAssignableFrom(method.ReturnType))
		{
			if(method.GetParameters().Length == 0)
			{
				result = (Rect)method.Invoke(component, null);
			}
			else
			{
				result = (Rect)method.Invoke(component, valueParamListObject);
			}
		}
        return result;
	}
	
	public GUIStyle GetStyleValue()
	{
		if(method == null || valueParams == null)
			Init();
            
		// The fallback is a new style built from the "button" style on every call where the target
		// does not return a GUIStyle.
		GUIStyle result = new GUIStyle("button");

        if (method != null && typeof(GUIStyle).IsAssignableFrom(method.ReturnType))
		{
			if(method.GetParameters().Length == 0)
			{
				result = (GUIStyle)method.Invoke(component, null);
			}
			else
			{
				result = (GUIStyle)method.Invoke(component, valueParamListObject);
			}
		}

        return result;
	}
	
	/// <summary>
	/// The result is cast with "as", so a target that returns a non-Unity object yields null rather
	/// than throwing.
	/// </summary>
	public UnityEngine.Object GetObjectValue()
	{
		if(method == null || valueParams == null)
			Init();
            
		UnityEngine.Object result = null;
		
		if(method != null)
		{
            if (method.GetParameters().Length == 0)
			{
				result = method.Invoke(component, null) as UnityEngine.Object;
			}
			else
			{
				result = method.Invoke(component, valueParamListObject) as UnityEngine.Object;
			}
		}
        return result;
	}

    /// <summary>
    /// Yields null when the method is unresolved or its result is not a List&lt;string&gt;.
    /// </summary>
    public List<string> GetListValuesReturned()
    {
        if (method == null || valueParams == null)
            Init();

        List<string> result = null;

        if (method != null)
        {
            if (method.GetParameters().Length == 0)
            {
                result = method.Invoke(component, null) as List<string>;
            }
            else
            {
                result = method.Invoke(component, valueParamListObject) as List<string>;
            }
        }
        return result;
    }

	/// <summary>
	/// Does not call Init, so it returns an empty list until the method has been resolved.
	/// </summary>
	public List<Type> GetParamTypes() 
	{
		List<Type> list = new List<Type>();
		
		if(method != null)
		{	
			foreach(ParameterInfo info in method.GetParameters())
			{
				list.Add(info.ParameterType);	
			}
		}
		return list;
	}

    /// <summary>
    /// Discards all current argument values. Optional parameters with a non-null default start from
    /// that default, and every other parameter gets its type's zero value from ParamData.
    /// </summary>
    public void ResetParams()
    {
        if (!IsProperty && method != null)
        {
            valueParams = new ParamData[method.GetParameters().Length];

            ParameterInfo param = null;
            for (int i = 0; i < valueParams.Length; i++)
			{
				param = method.GetParameters()[i];

                if (param.IsOptional && param.DefaultValue != null)
                {
                    valueParams[i] = new ParamData(param.ParameterType, param.DefaultValue);
                }
                else
                {
                    valueParams[i] = new ParamData(param.ParameterType);
                }
			}
        }
    }

    /// <summary>
    /// Acts only on property actions, and the property's type must accept a string value.
    /// </summary>
    public void SetValue(string a_value)
    {
        if(method == null || valueParams == null)
            Init();
        if (m_isProperty && m_property != null)
        {
            m_property.SetValue(component, a_value.ToString(), null);
        }
    }
    #endregion EXECUTE FUNCTIONS
}

/// <summary>
/// Keeps one argument in typed fields. typeName, the Type.ToString() text, picks the field. A bool
/// lives in dataInt as 1 or 0, and uint and enums also use dataInt.
/// </summary>
[Serializable]
public class ParamData
{
    public string typeName = string.Empty;

    public string dataString;
    public int dataInt;
    public float dataFloat;
    public Rect dataRect;
    public List<string> dataListString;
    public UnityEngine.Object dataObject;

    /// <summary>
    /// A non-null default goes through the value setter, so it lands in the field chosen by
    /// typeName.
    /// </summary>
    public ParamData(Type a_type, object a_defaultValue = null)
    {
        typeName = a_type.ToString();

        if (a_defaultValue != null)
        {
            this.value = a_defaultValue;
        }
        else
        {
            if (a_type == typeof(string))
            {
                dataString = string.Empty;
            }
            else if (a_type == typeof(bool))
            {
                dataInt = 0;
            }
            else if (a_type == typeof(int) || a_type == typeof(uint))
            {
                dataInt = 0;
            }
            else if (a_type == typeof(float))
            {
                dataFloat = 0.0f;
            }
            else if (a_type == typeof(Rect))
            {
                dataRect = new Rect();
            }
            else if (a_type.IsEnum)
            {
                dataInt = 0;
            }
            else if (typeof(UnityEngine.Object).IsAssignableFrom(a_type))
            {
                dataObject = new UnityEngine.Object();
            }
            else
            {
                Debug.LogError("MEngine | ParamData = Type note found ::: " + a_type.ToString());
            }
        }
    }

    public object value
    {
        // Type.GetType finds system types such as "System.Int32" by name alone. Names like
        // "UnityEngine.Rect" fall back to a lookup in the UnityEngine assembly.
        get
        {
            Type myType = null;

            if (Type.GetType(typeName) != null)
            {
                myType = Type.GetType(typeName);
            }
            else
            {
                myType = UnityEngine.Types.GetType(typeName, "UnityEngine");
            }

            if (myType == typeof(string))
            {
                return dataString;
            }
            else if (myType == typeof(bool))
            {
                // Any non-zero stored int reads back as true.
                return dataInt != 0;
            }
            else if (myType == typeof(int) || myType.IsEnum)
            {
                // An enum argument is returned as its int value, not as the enum type.
                return dataInt;
            }
            else if (myType == typeof(List<string>))
            {
                return dataListString;
            }
            else if (myType == typeof(uint))
            {
                return (uint)dataInt;
            }
            else if (myType == typeof(float))
            {
                return dataFloat;
            }
            else if (myType == typeof(Rect))
            {
                return dataRect;
            }
            else if (typeof(UnityEngine.Object).IsAssignableFrom(myType))
            {
                return dataObject;
            }
            return null;
        }
        set
        {
            Type myType = null;

            if (Type.GetType(typeName) != null)
            {
                myType = Type.GetType(typeName);
            }
            else
            {
                myType = UnityEngine.Types.GetType(typeName, "UnityEngine");
            }

            if (myType == typeof(string))
            {
                dataString = value as string;
            }
            else if (myType == typeof(bool))
            {
                dataInt = (bool)value ? 1 : 0;
            }
            else if (myType == typeof(List<string>))
            {
                dataListString = value as List<string>;
            }
            else if (myType == typeof(int) || myType == typeof(uint) || myType.IsEnum)
            {
                // The uint bits are stored unchanged in the int. For example, 4000000000 becomes
                // -294967296, and the getter's (uint) cast gives 4000000000 back.
                dataInt = value is uint ? unchecked((int)(uint)value) : (int)value;
            }
            else if (myType == typeof(float))
            {
                dataFloat = (float)value;
            }
            else if (myType == typeof(Rect))
            {
                dataRect = (Rect)value;
            }
            else if (typeof(UnityEngine.Object).IsAssignableFrom(myType))
            {
                dataObject = value as UnityEngine.Object;
            }
        }
    }
}
