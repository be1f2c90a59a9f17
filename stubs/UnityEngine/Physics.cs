// Stand-in for Unity's physics engine (Collider). Physics is an engine part: a plain stand-in with only what a
// job needs.
namespace UnityEngine
{
    public class Collider : Component { }
}
