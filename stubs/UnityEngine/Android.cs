// Stand-in for Unity's Android bridge and for the native plugin com.torretra.IxviRo (ads, sign-in,
// analytics: services that are not rebuilt). Calls are printed and recorded; answers come from
// Answers, which the host side fills, else from what the plugin gives when it has nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public static List<string> Calls = new List<string>();
		public static Dictionary<string, object> Answers = new Dictionary<string, object>();
		protected string className;

		public void CallStatic(string methodName, params object[] args)
		{
			var call = methodName + "(" + string.Join(", ", args) + ")";
			Debug.Log(className + "." + call);
			Calls.Add(call);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			CallStatic(methodName, args);
			if (Answers.TryGetValue(methodName, out var answer)) return (T)answer;
			return typeof(T) == typeof(string) ? (T)(object)"" : default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { this.className = className; }
	}

	/// <summary>How the plugin calls back into the game: by GameObject name and method name.</summary>
	public static class UnityPlayer
	{
		public static void UnitySendMessage(string gameObjectName, string methodName, string message)
		{
			var target = Host.objects.FirstOrDefault(go => go.name == gameObjectName);
			if (target != null)
				foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToArray())
					Host.Call(behaviour, methodName, message);
		}
	}
}
