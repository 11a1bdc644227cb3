/*
 * Small static helpers: a random integer below a bound, a tolerance check on two floats, and a
 * logger for debug builds only that prints the calling type and method with its arguments as Unity
 * rich text.
 */
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using Mathf = UnityEngine.Mathf;
using MethodBase = System.Reflection.MethodBase;

namespace Core.Arch.Utilities
{
    public static class Utilities
    {
        public static int Rand(int max)
        {
            // With integer arguments Random.Range excludes the upper bound, so Rand(5) returns 0
            // to 4.
            return Random.Range(0, max);
        }

        public static bool FloatComparison(float a, float b, float comparisonNumber)
        {
            // The square root makes the effective tolerance comparisonNumber squared: a = 1.0 and
            // b = 1.04 give sqrt(0.04) = 0.2, which passes for 0.25.
            return Mathf.Sqrt(Mathf.Abs(a - b)) < comparisonNumber;
        }

        public static void DebugFunction(params object[] parameters)
        {
            if (Debug.isDebugBuild == false)
            {
                return;
            }

            var st = new StackFrame(1);
            MethodBase method = st.GetMethod();
            var parametersString = "";
            for (var i = 0; i < parameters.Length; i++)
            {
                parametersString = parametersString + "<color=#894502><b>" +
                                   parameters[i].ToString().Trim() + "</b></color>";
                if (parameters.Length > 1 && i < parameters.Length - 1)
                {
                    parametersString += ", ";
                }
            }

            if (parametersString.Length > 0)
            {
                parametersString = " (" + parametersString + ")";
            }

            // DebugFunction(3, "a") called from Foo.Bar logs Foo::Bar (3, a), each part bold and
            // colored.
            Debug.Log(string.Format("<color={0}><b>{1}</b></color>::<color={0}><b>{2}</b></color>{3}",
                "#894502", method.DeclaringType?.Name, method.Name, parametersString));
        }
    }
}
