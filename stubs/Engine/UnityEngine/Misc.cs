// Stand-in for Unity's small namespaces UnityEngine.Serialization, UnityEngine.Assertions and UnityEngine.Animations: a headless version for the game's scripts.
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>Nothing in the game calls the assertions; the namespace only has to exist.</summary>
    internal static class AssertionsPlaceholder
    {
    }
}

namespace UnityEngine.Animations
{
    /// <summary>Nothing in the game uses this namespace's types; it only has to exist.</summary>
    internal static class AnimationsPlaceholder
    {
    }
}
