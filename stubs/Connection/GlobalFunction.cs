// Stand-in for GlobalFunction of the monitor maker's Connection library, which no registry
// serves: only the members that this project calls, worked out from its callers.
using System;
using System.Text;

namespace Connection
{
    public static class GlobalFunction
    {
        /// <summary>
        /// The WinRT Bluetooth API needs Windows 10 version 1803 (build 17134) or later.
        /// </summary>
        public static bool WinRT_API_Support => OperatingSystem.IsWindowsVersionAtLeast(10, 0, 17134);

        /// <summary>
        /// Appends a line with the name and value of each public property of the object; a plain
        /// value such as a string is appended as itself.
        /// </summary>
        public static void PrintAllProperties(object obj, ref StringBuilder sb)
        {
            var type = obj.GetType();
            if (obj is string || type.IsPrimitive || type.IsEnum)
            {
                sb.AppendLine(obj.ToString());
                return;
            }
            foreach (var property in type.GetProperties())
            {
                if (property.GetIndexParameters().Length == 0)
                    sb.AppendLine($"{property.Name}: {property.GetValue(obj)}");
            }
        }
    }
}
