// Stand-in for EasyEditor's inspector attributes (editor layout only, no effect at run time).
using System;

namespace EasyEditor
{
    /// <summary>Puts a member in an inspector group.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class InspectorAttribute : Attribute
    {
        public string group { get; set; }
    }

    /// <summary>Shows a field without letting it be edited.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class ReadOnlyAttribute : Attribute
    {
    }

    /// <summary>Shows a field only while the named member has the given value.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class VisibilityAttribute : Attribute
    {
        public readonly string id;
        public readonly object value;

        public VisibilityAttribute(string id, object value)
        {
            this.id = id;
            this.value = value;
        }
    }
}
