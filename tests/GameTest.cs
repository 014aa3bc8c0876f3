using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as the engine does after a domain reload: every static of the game, the start and the stand-ins
/// anew, and an empty data folder; the log is kept to be read.
/// </summary>
public abstract class GameTest
{
	protected StringWriter log = new StringWriter();

	protected GameTest ()
	{
		Reload();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
	}

	protected void Reload ()
	{
		foreach (Assembly assembly in new Assembly[] { typeof(Progress).Assembly, typeof(Program).Assembly, typeof(Host).Assembly })
		{
			foreach (Type type in assembly.GetTypes())
			{
				if (type.ContainsGenericParameters)
					continue;

				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!field.IsLiteral && !field.IsInitOnly)
						field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
				}

				if (type.TypeInitializer != null)
					type.TypeInitializer.Invoke(null, null);
			}
		}

		Console.SetOut(log);
	}

	/// <summary>
	/// How often the text stands in the log.
	/// </summary>
	protected int Logged (string _text)
	{
		return Regex.Matches(log.ToString(), Regex.Escape(_text)).Count;
	}
}
