/*
 * Attribute allowed only on interfaces, carrying a type name and an assembly name, both stored as
 * given and settable later.
 */
using System;

namespace CALVAREN.Common
{
    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class ImplementAttribute : System.Attribute
    {
        public ImplementAttribute(string typeName, string assemblyName)
        {
            this.TypeName = typeName;
            this.AssemblyName = assemblyName;
        }

        public string TypeName { get; set; }

        public string AssemblyName { get; set; }
    }
}
