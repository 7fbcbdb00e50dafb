// Stand-in for the Boo and UnityScript runtimes (Boo.Lang.dll, UnityScript.Lang.dll) that the
// scripts written in UnityScript style call: string concatenation and parseInt.
using System;
using System.Globalization;

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        static string Text(object o) => Convert.ToString(o, CultureInfo.InvariantCulture);
        public static string op_Addition(string lhs, string rhs) => lhs + rhs;
        public static string op_Addition(string lhs, object rhs) => lhs + Text(rhs);
    }
}

namespace UnityScript.Lang
{
    public static class UnityBuiltins
    {
        public static int parseInt(float value) => (int)Math.Floor(value);
    }
}
