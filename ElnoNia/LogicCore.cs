/*
 * A singleton that wires the logic layer together. Init stores the run environment, initializes
 * the object factory with the object manager and the environment's view factory, loads the debug
 * config, then scans the loaded assemblies for creator types. Static helpers read integer and
 * boolean settings from an XmlDocument with fallbacks. Dispose clears every object and the delay
 * queue from the manager.
 */
using JALNEDOR;
using CyroZa;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using UnityEngine;

namespace ElnoNia
{
    public class LogicCore : LogicSingleton<LogicCore>, IDisposable
    {
        const string DebugConfigFileName = "DebugConfig";
        ILogicRunEnvironment mEnvironment = null;

        public ILogicRunEnvironment Environment { get { return mEnvironment; } }

        public ILogicObjFactory ObjFactory { get { return mObjectFactory; } }

        private LogicObjectFactory mObjectFactory = null;

        public LogicObjMgr ObjMgr { get { return mObjectMgr; } }
        LogicObjMgr mObjectMgr = null;

        /// <summary>
        /// The factory's logger and manager are assigned in mObjectFactory.Init. That call comes
        /// before InitByRTI, whose creator registration logs through that logger on its error path.
        /// </summary>
        public void Init(ILogicRunEnvironment env, LogicObjectFactory factory, LogicObjMgr objMgr, string debug_config_path)
        {
            LogHelper.InfoFormat("Logic Core Init : self {0}, env {1}, factory {2}, obj-mgr {3}. $$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$"
                , GetHashCode(), env.GetHashCode(), factory.GetHashCode(), objMgr.GetHashCode());
            mEnvironment = env;
            mObjectFactory = factory;
            mObjectFactory.Init(objMgr, env.GetObjViewFactory());
            mObjectMgr = objMgr; 
            Reset();
            LogicSingleton<DebugConfig>.Inst.ReadDebugConfig(debug_config_path);
            InitByRTI();
        }

        void Reset()
        {
        }

        /// <summary>
        /// Registers every concrete LogicObjCreator subclass found in any assembly already loaded
        /// into the current AppDomain at call time; assemblies loaded later are not scanned.
        /// </summary>
        private void InitByRTI()
        {
            HashSet<string> target_assemblies = new HashSet<string>();
            target_assemblies.Add("PWClientLogic");
            target_assemblies.Add("ElnoNia");

            AppDomain app_domain = AppDomain.CurrentDomain;
            Assembly[] assemblies = app_domain.GetAssemblies();
            if (assemblies == null || assemblies.Length == 0)
            {
                return;
            }

            for (int i = 0; i < assemblies.Length; i++)
            {
                Assembly ass = assemblies[i];
                // FullName has the form "Name, Version=..., Culture=..., PublicKeyToken=...", so
                // the first comma-separated part is the simple assembly name passed along with
                // each type.
                string[] rr = ass.FullName.Split(new char[] { ',' });
                if (rr.Length == 0)
                {
                    continue;
                }
                string assname = rr[0];
                try
                {
                    // If GetTypes throws, no type from that assembly is registered; the catch logs
                    // and the loop moves on to the next assembly.
                    Type[] types = ass.GetTypes();
                    if (types == null || types.Length == 0)
                        continue;
                    for (int j = 0; j < types.Length; j++)
                    {
                        Type t = types[j];
                        if (t.IsAbstract)
                            continue;
                        if (t.IsSubclassOf(typeof(LogicObjCreator)))
                            mObjectFactory.RegisterLogicObjCreator(assname, t);
                    }
                }
                catch (Exception e)
                {
                    // The property is read by reflection, so any exception with a LoaderExceptions
                    // property, such as ReflectionTypeLoadException, also logs its per-type load
                    // failures.
                    PropertyInfo prop = e.GetType().GetProperty("LoaderExceptions");
                    object loaderExceptions = prop != null ? prop.GetValue(e, null) : null;
                    if (loaderExceptions != null)
                        LogHelper.Error(loaderExceptions.ToString());
                    Singleton<LogHelper>.Inst.Log.Error(e.ToString());
                }
            }

        }

        public void Dispose()
        {
            mObjectMgr.Reset();
        }
        
        /// <summary>
        /// Returns default_value when the node is missing or is not an element, or when the
        /// attribute is absent or empty; otherwise the text goes to StringHelper.IntParse.
        /// </summary>
        public static int ReadDebugConfig_ReadInt(XmlDocument doc, string node_path, string att_name, int default_value = 0)
        {
            XmlNode node = doc.SelectSingleNode(node_path);
            if (node == null)
                return default_value;
            XmlElement element = node as XmlElement;
            if (element == null)
                return default_value;
            string ss = element.GetAttribute(att_name);
            if (string.IsNullOrEmpty(ss))
                return default_value;
            return StringHelper.IntParse(ss);
        }

        /// <summary>
        /// Always reads the attribute named Debug on the selected element, and falls back to
        /// default_value when the node is missing or is not an element.
        /// </summary>
        public static bool ReadDebugConfig_ReadBool(XmlDocument doc, string node_path, bool default_value = false)
        {
            XmlNode node = doc.SelectSingleNode(node_path);
            if (node == null)
                return default_value;
            XmlElement element = node as XmlElement;
            if (element == null)
                return default_value;

            string debug = element.GetAttribute("Debug");
            bool v = ParseBool(debug, default_value);

            return v;
        }

        /// <summary>
        /// Null or empty input yields default_value. Otherwise only a case-insensitive "true"
        /// yields true, so "True" gives true while "1" or "yes" give false.
        /// </summary>
        public static bool ParseBool(string s, bool default_value)
        {
            try
            {
                if (null == s)
                    return default_value;
                else if ("" == s)
                    return default_value;

                String lowS = s.ToLower();
                if ("true" == lowS)
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
