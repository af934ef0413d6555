// Stand-in for the Unity engine (UnityEngine): the serialization attribute the scripts use.
using System;

namespace UnityEngine
{
	// A private field the engine serializes (and Instantiate copies).
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
