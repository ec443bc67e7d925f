// Stand-in for OpenCASCADE's Interface package (.NET binding): the static parameter table of the
// data-exchange translators. Plain: it keeps the values set and hands them back.
using System.Collections.Generic;

namespace Interface
{
    public static partial class Interface_Static
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static bool SetIVal(string name, int value) { values[name] = value; return true; }
        public static bool SetRVal(string name, double value) { values[name] = value; return true; }
        public static bool SetCVal(string name, string value) { values[name] = value; return true; }
        public static bool IsSet(string name) => values.ContainsKey(name);
        public static int IVal(string name) => values.TryGetValue(name, out var v) && v is int i ? i : 0;
        public static double RVal(string name) => values.TryGetValue(name, out var v) && v is double d ? d : 0;
        public static string CVal(string name) => values.TryGetValue(name, out var v) ? v as string : null;
    }
}
