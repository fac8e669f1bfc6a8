using System;
using System.IO;
using System.Reflection;

namespace Helpers.Extensions
{
    public static class AssemblyHelper
    {
        /// <summary>
        /// The folder that the assembly was loaded from.
        /// </summary>
        public static string FolderPath(this Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly");
            }
            return Path.GetDirectoryName(assembly.Location);
        }
    }
}
