// Stand-in for the engine's bridge to the device's Java side (not rebuilt): a Java class is the C# class of the
// same full name in stubs/, created and called by reflection.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		protected Type javaClass;
		protected object javaObject;

		protected AndroidJavaObject ()
		{
		}

		public AndroidJavaObject (string _className, params object[] _args)
		{
			javaClass = FindClass(_className);
			javaObject = Activator.CreateInstance(javaClass, Unwrap(_args));
		}

		public void Call (string _methodName, params object[] _args)
		{
			Call<object>(_methodName, _args);
		}

		public T Call<T> (string _methodName, params object[] _args)
		{
			return (T)javaClass.GetMethod(_methodName).Invoke(javaObject, Unwrap(_args));
		}

		public T GetStatic<T> (string _fieldName)
		{
			object value = javaClass.GetField(_fieldName).GetValue(null);

			if (typeof(T) == typeof(AndroidJavaObject))
				value = new AndroidJavaObject { javaClass = value.GetType(), javaObject = value };

			return (T)value;
		}

		public void Dispose ()
		{
		}

		protected static Type FindClass (string _className)
		{
			Type type = typeof(AndroidJavaObject).Assembly.GetType(_className);

			if (type == null)
				throw new Exception("java.lang.ClassNotFoundException: " + _className);

			return type;
		}

		private static object[] Unwrap (object[] _args)
		{
			return Array.ConvertAll(_args, _a => _a is AndroidJavaObject ? ((AndroidJavaObject)_a).javaObject : _a);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass (string _className)
		{
			javaClass = FindClass(_className);
		}
	}
}

namespace com.unity3d.player
{
	/// <summary>
	/// Stand-in for the engine's Java activity: messages to a game object arrive on the next frame.
	/// </summary>
	public class UnityPlayer
	{
		public static object currentActivity = new object();

		public static void UnitySendMessage (string _objectName, string _methodName, string _message)
		{
			UnityEngine.Host.Post(() =>
			{
				UnityEngine.GameObject gameObject = UnityEngine.GameObject.Find(_objectName);

				if (gameObject != null)
					gameObject.SendMessage(_methodName, _message);
			});
		}
	}
}
