// Stand-in for the Unity engine's runtime services (not rebuilt): time, input, screen, application, player prefs,
// resources, log, math and the components that the game's scripts call. The renderer, sound and particles are
// plain records of what was asked of them.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static float fixedDeltaTime = 0.02f;
	}

	public enum KeyCode
	{
		Space = 32
	}

	/// <summary>
	/// The device's sensors, keys and finger (mouse), as the host sets them.
	/// </summary>
	public static class Input
	{
		public static Vector3 acceleration;
		public static Vector3 mousePosition;
		public static bool mouseButton;
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		private static bool mouseButtonBefore;

		public static bool GetKey (KeyCode _key)
		{
			return keys.Contains(_key);
		}

		/// <summary>
		/// This and GetMouseButtonDown ignore the button number and read the one mouseButton flag;
		/// Unity tracks each button separately.
		/// </summary>
		public static bool GetMouseButton (int _button)
		{
			return mouseButton;
		}

		public static bool GetMouseButtonDown (int _button)
		{
			return mouseButton && !mouseButtonBefore;
		}

		internal static void EndFrame ()
		{
			mouseButtonBefore = mouseButton;
		}
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 800;
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		private static string dataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "persistentData");

		/// <summary>
		/// Runs as on the device, never as in the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }

		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(dataPath); return dataPath; }
			set { dataPath = value; }
		}
	}

	/// <summary>
	/// Kept in memory for the run.
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values = new Dictionary<string, string>();

		public static bool HasKey (string _key)
		{
			return values.ContainsKey(_key);
		}

		public static string GetString (string _key)
		{
			string value;
			return values.TryGetValue(_key, out value) ? value : string.Empty;
		}

		public static void SetString (string _key, string _value)
		{
			values[_key] = _value;
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes;
	}

	/// <summary>
	/// Loads a file of the Resources folder beside the assemblies, named without its extension.
	/// </summary>
	public static class Resources
	{
		/// <summary>
		/// Every file comes back as a TextAsset with its raw bytes. Unity instead gives an asset
		/// whose type depends on the file.
		/// </summary>
		public static Object Load (string _path)
		{
			string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", Path.GetDirectoryName(_path));
			string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(_path) + ".*") : new string[0];

			if (files.Length == 0)
				return null;

			return new TextAsset { name = _path, bytes = File.ReadAllBytes(files[0]) };
		}
	}

	public static class Debug
	{
		public static void Log (object _message)
		{
			Console.WriteLine(_message);
		}

		public static void LogWarning (object _message)
		{
			Console.WriteLine("Warning: " + _message);
		}

		public static void LogError (object _message)
		{
			Console.WriteLine("Error: " + _message);
		}
	}

	public static class Random
	{
		private static System.Random random = new System.Random();

		public static float Range (float _min, float _max)
		{
			// The maximum is never returned here, while Unity's float Range includes it.
			return _min + (float)random.NextDouble() * (_max - _min);
		}
	}

	public static class Mathf
	{
		public static float Abs (float _f) { return Math.Abs(_f); }
		public static float Max (float _a, float _b) { return _a > _b ? _a : _b; }
		public static float Min (float _a, float _b) { return _a < _b ? _a : _b; }
		public static float Round (float _f) { return (float)Math.Round(_f); }
		public static float Sqrt (float _f) { return (float)Math.Sqrt(_f); }
		public static float Clamp01 (float _value) { return Clamp(_value, 0f, 1f); }

		public static float Clamp (float _value, float _min, float _max)
		{
			return _value < _min ? _min : (_value > _max ? _max : _value);
		}
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2 (float _x, float _y)
		{
			x = _x;
			y = _y;
		}

		public static implicit operator Vector2 (Vector3 _v) { return new Vector2(_v.x, _v.y); }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public static Vector3 zero { get { return new Vector3(); } }

		public Vector3 (float _x, float _y, float _z)
		{
			x = _x;
			y = _y;
			z = _z;
		}

		public static Vector3 operator + (Vector3 _a, Vector3 _b) { return new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z); }
		public static Vector3 operator - (Vector3 _a, Vector3 _b) { return new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z); }
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public Quaternion (float _x, float _y, float _z, float _w)
		{
			x = _x;
			y = _y;
			z = _z;
			w = _w;
		}
	}

	/// <summary>
	/// Translation and scale only: the game builds it from the identity rotation.
	/// </summary>
	public struct Matrix4x4
	{
		public float m00, m11, m03, m13;

		public static Matrix4x4 identity { get { return TRS(Vector3.zero, Quaternion.identity, new Vector3(1f, 1f, 1f)); } }

		public static Matrix4x4 TRS (Vector3 _pos, Quaternion _q, Vector3 _s)
		{
			return new Matrix4x4 { m00 = _s.x, m11 = _s.y, m03 = _pos.x, m13 = _pos.y };
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect (float _x, float _y, float _width, float _height)
		{
			x = _x;
			y = _y;
			width = _width;
			height = _height;
		}

		public Rect (Rect _source) : this(_source.x, _source.y, _source.width, _source.height)
		{
		}

		public bool Contains (Vector2 _point)
		{
			return _point.x >= x && _point.x < x + width && _point.y >= y && _point.y < y + height;
		}

		public override string ToString ()
		{
			return string.Format("({0:0}, {1:0}, {2:0}x{3:0})", x, y, width, height);
		}
	}

	public class RectOffset
	{
		public int left, top, bottom;
	}

	public struct Color
	{
		public float r, g, b, a;

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

		public Color (float _r, float _g, float _b, float _a)
		{
			r = _r;
			g = _g;
			b = _b;
			a = _a;
		}
	}

	public class Texture : Object
	{
	}

	/// <summary>
	/// A blank image of the given size.
	/// </summary>
	public class Texture2D : Texture
	{
		/// <summary>
		/// The size is dropped; unlike Unity's Texture2D, this one reports no width or height.
		/// </summary>
		public Texture2D (int _width, int _height)
		{
		}
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public RectOffset margin = new RectOffset();
		public GUIStyleState normal = new GUIStyleState();
		public float fixedWidth;
		public float fixedHeight;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public void PlayOneShot (AudioClip _clip)
		{
			Debug.Log("Sound: " + _clip.name);
		}
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission;
		public float emissionRate;
	}

	public class Projector : Component
	{
		public int ignoreLayers;
	}

	/// <summary>
	/// An orthographic camera looking along z, without rendering.
	/// </summary>
	public class Camera : Component
	{
		public float orthographicSize = 5f;

		public static Camera main
		{
			// This returns the first undestroyed Camera whatever its tag or active state; Unity
			// gives the first enabled camera tagged MainCamera.
			get { return (Camera)Host.components.Find(_c => _c is Camera && !_c.destroyed); }
		}

		public Vector3 WorldToScreenPoint (Vector3 _position)
		{
			float pixelsPerUnit = Screen.height / (2f * orthographicSize);
			Vector3 offset = _position - transform.position;
			return new Vector3(Screen.width * 0.5f + offset.x * pixelsPerUnit, Screen.height * 0.5f + offset.y * pixelsPerUnit, offset.z);
		}
	}

	/// <summary>
	/// Immediate-mode GUI: keeps what each frame drew as text lines in screen space, for the host to print; a button
	/// is pressed by a click (the mouse going down) inside it.
	/// </summary>
	public static class GUI
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static List<string> drawn = new List<string>();
		private static Stack<Vector2> groups = new Stack<Vector2>();
		private static Vector2 offset;

		public static void BeginGroup (Rect _position)
		{
			groups.Push(offset);
			offset = new Vector2(offset.x + _position.x, offset.y + _position.y);
		}

		public static void EndGroup ()
		{
			offset = groups.Pop();
		}

		public static void Label (Rect _position, string _text, GUIStyle _style)
		{
			Draw("Label", _position, _text + (_style.normal.background != null ? " [" + _style.normal.background.name + "]" : string.Empty));
		}

		public static void DrawTexture (Rect _position, Texture _image)
		{
			Draw("Texture", _position, _image.name);
		}

		/// <summary>
		/// This fires on the frame the mouse goes down; Unity's GUI.Button returns true when the
		/// mouse is released over it.
		/// </summary>
		public static bool Button (Rect _position, string _text, GUIStyle _style)
		{
			Rect screen = Draw("Button", _position, _text);
			return Input.GetMouseButtonDown(0) && screen.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
		}

		private static Rect Draw (string _kind, Rect _position, string _text)
		{
			Rect screen = new Rect(matrix.m00 * (offset.x + _position.x) + matrix.m03, matrix.m11 * (offset.y + _position.y) + matrix.m13, matrix.m00 * _position.width, matrix.m11 * _position.height);
			drawn.Add(_kind + " " + screen + " " + _text.Replace("\n", "\\n"));
			return screen;
		}

		internal static void BeginFrame ()
		{
			drawn.Clear();
			groups.Clear();
			offset = new Vector2();
			matrix = Matrix4x4.identity;
			color = Color.white;
		}
	}
}
