// Stand-in for the Unity engine's event types (UnityEngine.Events). The scripts import the
// namespace; none of its members is called, so only the plain callback type is here.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
