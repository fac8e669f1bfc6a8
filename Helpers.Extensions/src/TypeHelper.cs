/*
 * Extends Type with helpers that list a type's fields by name, find the folder of its assembly,
 * and read an object of the requested type from a file through the binary, XML or data-contract
 * serializer. Each reader opens the file read-only, lets others read it too, and disposes the
 * stream before it returns or throws. Only the binary reader limits what it creates. A private
 * SerializationBinder, seeded with the requested type, is asked by the formatter about every type
 * name in the stream. After that, a final check refuses a root object that is not an instance of
 * the requested type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Reflection;

namespace Helpers.Extensions
{
	public static class TypeHelper
	{
		#region Public Static Methods

		public static string AssemblyFolderPath(this Type type)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type", "The 'type' argument is required to get an assembly folder path.");
			}
            return AssemblyHelper.FolderPath(type.Assembly);
		}

		public static Dictionary<string, FieldInfo> FieldInfoByName(this Type dataType)
		{
			// Default overload: includes public and non-public fields, both instance and static.
			return FieldInfoByName(dataType, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic);
		}

		public static Dictionary<string, FieldInfo> FieldInfoByName(this Type dataType, BindingFlags bindings)
		{
			if (dataType == null)
			{
				throw new ArgumentNullException("dataType");
			}
			Dictionary<string, FieldInfo> result = new Dictionary<string, FieldInfo>();

			FieldInfo[] fields = dataType.GetFields(bindings);
			string name;
			foreach (FieldInfo field in fields)
			{
				name = field.Name;
				if (!StringHelper.IsNullOrEmpty(name))
				{
					// Add throws ArgumentException if GetFields reports two fields with the same
					// name.
					result.Add(name, field);
				}
			}
			return result;
		}

		public static Object ReadFromBinaryFile(this Type type, string filePath)
		{
			if (type == null)
			{
				throw new ArgumentException("The argument must not be null.", "type");
			}

			BinaryFormatter serializer = new BinaryFormatter();
			// The binder must be in place before Deserialize, since the formatter asks it about
			// each type name as it reads; without one, the formatter resolves names on its own.
			serializer.Binder = new RequestedTypeBinder(type);
			using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				Object result = serializer.Deserialize(fileStream);
				// The binder also admits derived, field and generic types, so the root object is
				// still checked against the requested type. A null root is returned as null.
				if (result != null && !type.IsInstanceOfType(result))
				{
					throw new SerializationException(string.Format("The file holds a '{0}', not the requested '{1}'.", result.GetType(), type));
				}
				return result;
			}
		}

		public static Object ReadFromXmlFile(this Type type, string filePath)
		{
			if (type == null)
			{
				throw new ArgumentException("The argument must not be null.", "type");
			}

			XmlSerializer serializer = new XmlSerializer(type);
			using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				// No root-type check is made here; XmlSerializer itself rejects a root element
				// that does not match the type it was built for.
				return serializer.Deserialize(fileStream);
			}
		}

		public static Object ReadFromXmlFileViaDataContract(this Type type, string filePath)
		{
			if (type == null)
			{
				throw new ArgumentException("The argument must not be null.", "type");
			}

			DataContractSerializer serializer = new DataContractSerializer(type);
			using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				return serializer.ReadObject(fileStream);
			}
		}
		#endregion

		#region Private Classes

		/// <summary>
		/// Binds only the requested type, the types that its fields reach, generic types built from
		/// those, and types derived from them (object aside in both); a file that names any other
		/// type is refused before that type is created.
		/// </summary>
		private sealed class RequestedTypeBinder : SerializationBinder
		{
			private readonly HashSet<Type> _allowedTypes = new HashSet<Type>();

			public RequestedTypeBinder(Type type)
			{
				Allow(type);
			}

			/// <summary>
			/// Walks the type graph recursively: base type, array element type, generic arguments
			/// and every instance field type. When HashSet.Add returns false the walk stops, so a
			/// type holding a field of its own type ends the recursion. Null covers object's
			/// missing base type and non-array types. Example: Allow(Foo[]) adds Foo[], then Array
			/// and object, then Foo and whatever Foo's fields reach.
			/// </summary>
			private void Allow(Type type)
			{
				if (type == null || !_allowedTypes.Add(type))
				{
					return;
				}
				Allow(type.BaseType);
				Allow(type.GetElementType());
				foreach (Type argument in type.GetGenericArguments())
				{
					Allow(argument);
				}
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					Allow(field.FieldType);
				}
			}

			public override Type BindToType(string assemblyName, string typeName)
			{
				// With throwOnError false, an unresolvable name yields null, which falls into the
				// refusal below.
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				// A type passes in three ways. It was reached exactly; or it is generic and every
				// argument was reached and is not object; or it derives from a reached type other
				// than object. Object is left out because nearly every walk reaches it, and
				// counting it would admit any type.
				if (type == null ||
					!(_allowedTypes.Contains(type) ||
					  (type.IsGenericType && type.GetGenericArguments().All(argument => argument != typeof(object) && _allowedTypes.Contains(argument))) ||
					  _allowedTypes.Any(allowed => allowed != typeof(object) && allowed.IsAssignableFrom(type))))
				{
					throw new SerializationException(string.Format("The file holds the type '{0}', which the requested type does not reach.", typeName));
				}
				// Admitted types are walked as well, so types that their fields reach are accepted
				// later in the same stream.
				Allow(type);
				return type;
			}
		}

		#endregion
	}
}
