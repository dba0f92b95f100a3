// Stand-in for the UnityEngine attributes that the code uses (a plain stand-in; they only mark fields).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	public abstract class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}
}
