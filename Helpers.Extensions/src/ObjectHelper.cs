/*
 * Reflection- and serialization-based object helpers: copying same-named properties between two
 * objects, converting boxed values to bool, int or TimeSpan when their runtime type allows,
 * null-aware ToString variants, and serializing an object to XML text with DataContractSerializer.
 * The Cast methods return null rather than throwing whenever the value's runtime type is not one
 * they handle.
 */
using System;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Text;
using System.Diagnostics.CodeAnalysis;

namespace Helpers.Extensions
{
    public static class ObjectHelper
    {
        /// <summary>
        /// Uses the runtime types of both objects, so source and target can differ in type under
        /// the same T. Each readable source property is written to the first writable target
        /// property with the ordinally equal name, and a null argument returns default with nothing
        /// copied. A same-named property whose value the target can't accept makes SetValue throw.
        /// </summary>
        public static T CopyInto<T>(this T source, T target)
        {
            if (source == null) { return default(T); }
            if (target == null) { return default(T); }

            PropertyInfo[] sourceProperties = source.GetType().GetProperties();
            PropertyInfo[] targetProperties = target.GetType().GetProperties();

            foreach (PropertyInfo sourceProperty in sourceProperties)
            {
                if (sourceProperty.CanRead)
                {
                    foreach (PropertyInfo targetProperty in targetProperties)
                    {
                        if (targetProperty.CanWrite
                            && (String.CompareOrdinal(sourceProperty.Name, targetProperty.Name) == 0))
                        {
                            targetProperty.SetValue(target, sourceProperty.GetValue(source, null), null);
                            break;
                        }
                    }
                }
            }

            return target;
        }
        
        public static bool? CastAsBool(this object value)
        {
            if (value == null) { return null; }

            Type type = value.GetType();

            #region Bool

            // Exact runtime type checks: only a boxed bool or int converts, and an int becomes
            // true when non-zero (5 gives true, 0 gives false). A boxed long, a short or the
            // string "true" give null.
            if (type == typeof(bool)) { return (bool)value; }

            #endregion

            #region Int

            if (type == typeof(int)) { return ((int)value != 0); }

            #endregion

            return null;
        }

        public static int? CastAsInt(this object value)
        {
            if (value == null) { return null; }

            Type type = value.GetType();

            // Se o tipo for int, é direto
            if (type == typeof(int)) { return (int)value; }

            // Se for uma string, efetua um trimming e returna o conteúdo
            string text = value as string;
            // Strings are trimmed and parsed with int.TryParse: " 42 " gives 42, while "4.2" or a
            // value out of int range gives null. Other types, including long, give null.
            if (text != null)
            {
                text = text.Trim();
                int newValue = 0;

                if (!int.TryParse(text, out newValue))
                {
                    return null;
                }

                return newValue;
            }

            return null;
        }

        public static TimeSpan? CastAsTimeSpan(this object value)
        {
            if (value == null) { return null; }

            Type type = value.GetType();
            // Only a boxed TimeSpan converts. Strings and other types give null.
            return (type == typeof(TimeSpan)) ? (TimeSpan)value : (TimeSpan?)null;
        }

        public static string ToStringOrDefault(this object value, string defaultValue)
        {
            return (value == null) ? defaultValue : value.ToString();
        }

        public static string ToStringOrNull(this object value)
        {
            return (value == null) ? null : value.ToString();
        }
        
        public static string ToStringViaDataContractSerializer(this object value)
        {
            if (value == null) { throw new ArgumentNullOrDeletedException("value"); }

            // The serializer is built for the value's runtime type, so a derived object is written
            // with its own members.
            DataContractSerializer serializer = new DataContractSerializer(value.GetType());
            
            StringBuilder returnText = new StringBuilder();
            // The XmlWriter writes into the StringBuilder.
            using (XmlWriter writer = (XmlWriter.Create(returnText)))
            {
                serializer.WriteObject(writer, value);
                // Flush pushes buffered output into the builder before it is read. The string is
                // taken inside the using block, before the writer is disposed.
                writer.Flush();

                return returnText.ToString();
            }

        }
    }
}
