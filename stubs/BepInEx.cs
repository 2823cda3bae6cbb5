// Stand-in for BepInEx: the plug-in attribute and base class, and the chainloader that starts a plug-in.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
	[AttributeUsage(AttributeTargets.Class)]
	public class BepInPlugin : Attribute
	{
		public readonly string GUID, Name, Version;
		public BepInPlugin(string GUID, string Name, string Version)
		{
			this.GUID = GUID;
			this.Name = Name;
			this.Version = Version;
		}
	}

	public class BaseUnityPlugin : MonoBehaviour { }
}

namespace BepInEx.Bootstrap
{
	public static class Chainloader
	{
		// Creates the assembly's [BepInPlugin] class and calls Awake, then OnEnable, as Unity does for a new component.
		public static BaseUnityPlugin LoadPlugin(Assembly assembly)
		{
			Type type = assembly.GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null);
			BaseUnityPlugin plugin = (BaseUnityPlugin)Activator.CreateInstance(type);
			foreach (string message in new[] { "Awake", "OnEnable" })
			{
				type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(plugin, null);
			}
			return plugin;
		}
	}
}
