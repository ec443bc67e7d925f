// Stand-in for OpenCASCADE's Standard package (.NET binding): the common base of the
// stand-in's classes (a handle that a lookup can fill with another object), run-time type
// descriptors and the version. Nothing of the real kernel is rebuilt here; types are described by
// their .NET types.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Standard
{
    /// <summary>Base of every stand-in class: a disposable handle that is never null once made.</summary>
    public partial class Standard_Transient : IDisposable
    {
        public Standard_Transient() { }

        /// <summary>A handle made by the stand-in always holds its object.</summary>
        public virtual bool IsNull() { return false; }

        public virtual void Dispose() { }

        /// <summary>The object a lookup filled this handle with (a binding handle passed by value is filled in place); null while it holds itself.</summary>
        internal Standard_Transient StandIn_Held;

        /// <summary>The object this handle holds, as T; null if it is not one.</summary>
        internal T StandIn_As<T>() where T : class => (StandIn_Held ?? this) as T;

        /// <summary>The names an exchange entity carries, each as "KIND text" for the stand-in shape text file.</summary>
        internal virtual IEnumerable<string> StandIn_Names() => Enumerable.Empty<string>();

        /// <summary>"KIND text" when a name is set, else nothing.</summary>
        internal static IEnumerable<string> StandIn_Name(string kind, object text) =>
            text == null ? Enumerable.Empty<string>() : new[] { kind + " " + text };

        public virtual Standard_Type DynamicType() => new Standard_Type(GetType());
        /// <summary>True if this object is of the given type or of a type derived from it.</summary>
        public bool IsKind(Standard_Type type) => type != null && type.Type.IsInstanceOfType(this);
        public bool IsInstance(Standard_Type type) => type != null && type.Type == GetType();
    }

    /// <summary>Run-time type descriptor; a class's static TypeOf() returns Standard_Type.Of&lt;ThatClass&gt;().</summary>
    public partial class Standard_Type : Standard_Transient
    {
        internal Type Type { get; }
        public Standard_Type(Type type) { Type = type ?? throw new ArgumentNullException(nameof(type)); }
        public static Standard_Type Of<T>() => new Standard_Type(typeof(T));
        public string Name() => Type.Name;
        public bool SubType(Standard_Type other) => other != null && other.Type.IsAssignableFrom(Type);
        public override bool Equals(object obj) => obj is Standard_Type t && t.Type == Type;
        public override int GetHashCode() => Type.GetHashCode();
        public override string ToString() => Type.Name;
    }

    /// <summary>Version of the OCCT binding this stand-in implements.</summary>
    public static partial class Standard_Version
    {
        public static int Major() => 7;
        public static int Minor() => 3;
        public static int Maintenance() => 0;
        public static string String() => "7.3.0";
    }
}
