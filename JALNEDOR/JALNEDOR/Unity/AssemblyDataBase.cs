/*
 * Loads assemblies from raw dll and pdb bytes and keeps them in a name-keyed registry held by the
 * single AssemblyDatabase instance. LoadAndAdd reads both files from disk, loads them and
 * registers the result under the assembly's full name. GetTypes and GetAssemblies then expose
 * everything registered.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Linq;

namespace JALNEDOR.Unity
{
    public static class AssemblyDatabaseExtends
    {
        public static void LoadAndAdd(this AssemblyDatabase db, string fileName, string dir = "./")
        {
            // The path is plain string concatenation, so dir must end with a separator. Both files
            // must exist, or ReadAllBytes throws.
            byte[] dllBytes = File.ReadAllBytes(dir + fileName + ".dll");
            byte[] pdbBytes = File.ReadAllBytes(dir + fileName + ".pdb");
            System.Reflection.Assembly assembly = db.LoadHotfixAssembly(dllBytes, pdbBytes);
            db.Add(assembly.FullName, assembly);
        }
    }

    public class AssemblyDatabase : Singleton<AssemblyDatabase>
    {
        private readonly Dictionary<string, Assembly> assemblies = new Dictionary<string, Assembly>();

        public System.Reflection.Assembly LoadHotfixAssembly(byte[] assemblyBytes, byte[] mdbBytes)
        {
            Assembly assembly;
            // The second array supplies the symbol bytes that are loaded together with the image.
            assembly = Assembly.Load(assemblyBytes, mdbBytes);
            return assembly;
        }

        public void GetTypes(ref System.Collections.Generic.List<System.Type> types)
        {
            // Appends to the caller's list rather than replacing it, adding the types of every
            // registered assembly.
            foreach (KeyValuePair<string, System.Reflection.Assembly> kv in this.assemblies)
            {
                var ass_types = kv.Value.GetTypes();
                types.AddRange(ass_types);
            }
        }


        public void Add(System.Reflection.Assembly assembly)
        {
            // Dictionary.Add throws if the name is already registered.
            this.assemblies.Add(assembly.FullName, assembly);
        }

        public void Add(string name, System.Reflection.Assembly assembly)
        {
            this.assemblies.Add(name, assembly);
        }

        public System.Reflection.Assembly GetAssembly(string name)
        {
            Assembly assembly;

            if (this.assemblies.TryGetValue(name, out assembly))
            {
                return assembly;
            }
            return null;
        }

        public System.Reflection.Assembly[] GetAssemblies()
        {
            return this.assemblies.Values.ToArray();
        }

        protected override void OnCreate()
        {

        }

        protected override void OnDispose()
        {
        }
    }
}
