using System;

namespace System.Reflection
{
    /// <summary>
    /// Internal, so this assembly's copy cannot clash with the same type declared in other
    /// assemblies.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class AssemblyMetadataAttribute : Attribute
    {
        /// <summary>
        /// Both arguments are ignored and nothing stores them.
        /// </summary>
        public AssemblyMetadataAttribute(string key, string value)
        {
        }
    }
}
