// Stand-in for Android.Content.Res.Resources of Mono.Android: there is no aapt-built resource table
// here, so an id is looked up by name in the app's generated Resource class, and its value read from
// the app's Resources/values/*.xml, shipped beside the app's assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Util;

namespace Android.Content.Res
{
    /// <summary>
    /// The app's resources.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// Thrown for an id or name the app has no resource for.
        /// </summary>
        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }

        /// <summary>
        /// The screen: 1080 x 1920 pixels at 2.625 pixels a dp.
        /// </summary>
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { Density = 2.625f, WidthPixels = 1080, HeightPixels = 1920 };

        /// <summary>
        /// The colour resource with this id, as an ARGB value.
        /// </summary>
        public int GetColor(int id)
        {
            return Graphics.Color.ParseColor(GetValue("color", id));
        }

        string GetValue(string kind, int id)
        {
            foreach (var (resourceClass, folder) in ResourceClasses())
            {
                var nested = resourceClass.GetNestedType(char.ToUpperInvariant(kind[0]) + kind.Substring(1));
                var field = nested?.GetFields(BindingFlags.Public | BindingFlags.Static)
                    .FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id);
                if (field != null)
                {
                    return Resolve(kind, field.Name, folder, 0);
                }
            }
            throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        /// <summary>
        /// The value of a named resource in the values files; "@kind/name" refers to another one.
        /// </summary>
        static string Resolve(string kind, string name, string folder, int depth)
        {
            var valuesFolder = Path.Combine(folder, "Resources", "values");
            var value = Directory.Exists(valuesFolder)
                ? Directory.GetFiles(valuesFolder, "*.xml")
                    .SelectMany(file => XDocument.Load(file).Root.Elements(kind))
                    .Where(e => (string)e.Attribute("name") == name)
                    .Select(e => e.Value.Trim())
                    .FirstOrDefault()
                : null;
            if (value == null)
            {
                throw new NotFoundException("Resource " + kind + "/" + name + " not found in " + valuesFolder);
            }
            if (value.StartsWith("@" + kind + "/") && depth < 10)
            {
                return Resolve(kind, value.Substring(kind.Length + 2), folder, depth + 1);
            }
            return value;
        }

        /// <summary>
        /// Each loaded app's generated Resource class, with the folder of its assembly.
        /// </summary>
        static IEnumerable<(Type, string)> ResourceClasses()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location)))
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types.Where(t => t.Name == "Resource" && !t.IsNested && t.GetNestedTypes().Length > 0))
                {
                    yield return (type, Path.GetDirectoryName(assembly.Location));
                }
            }
        }
    }
}
