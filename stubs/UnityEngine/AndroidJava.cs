// Stand-in for Unity's bridge to Java on Android (AndroidJavaClass, AndroidJavaObject).
// There is no Java VM here: a "Java class" is the .NET class of the same full name (the vendor
// SDK stand-ins in stubs/Sdk hold them), and calls reach its members by name. A class or method
// that nothing stands for throws AndroidJavaException, as a missing Java class or method does.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		private readonly Type mType;
		private readonly object mObject;

		public AndroidJavaObject(string className, params object[] args)
		{
			mType = FindClass(className);
			mObject = Activator.CreateInstance(mType, args);
		}

		internal AndroidJavaObject(Type type, object obj)
		{
			mType = type;
			mObject = obj;
		}

		internal static Type FindClass(string className)
		{
			try { Assembly.Load("Sdk"); } catch (Exception) { }
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(className);
				if (type != null)
					return type;
			}
			throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
		}

		private object Invoke(bool isStatic, string methodName, object[] args)
		{
			BindingFlags flags = BindingFlags.Public | BindingFlags.InvokeMethod | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			try
			{
				return mType.InvokeMember(methodName, flags, null, isStatic ? null : mObject, args ?? new object[0]);
			}
			catch (MissingMethodException)
			{
				throw new AndroidJavaException("java.lang.NoSuchMethodError: " + mType.FullName + "." + methodName);
			}
			catch (TargetInvocationException e)
			{
				throw new AndroidJavaException(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
			}
		}

		private static T ToResult<T>(object value)
		{
			if (value == null)
				return default(T);
			if (typeof(T) == typeof(AndroidJavaObject) && !(value is AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(value.GetType(), value);
			if (value is T)
				return (T)value;
			return (T)Convert.ChangeType(value, typeof(T));
		}

		public void Call(string methodName, params object[] args) { Invoke(false, methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return ToResult<T>(Invoke(false, methodName, args)); }
		public void CallStatic(string methodName, params object[] args) { Invoke(true, methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return ToResult<T>(Invoke(true, methodName, args)); }

		public T GetStatic<T>(string fieldName)
		{
			FieldInfo field = mType.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
			if (field == null)
				throw new AndroidJavaException("java.lang.NoSuchFieldError: " + mType.FullName + "." + fieldName);
			return ToResult<T>(field.GetValue(null));
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(FindClass(className), null) { }
	}
}
