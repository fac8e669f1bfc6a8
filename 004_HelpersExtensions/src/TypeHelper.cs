using System;
using System.Collections.Generic;
using System.IO;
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
			using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				return serializer.Deserialize(fileStream);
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
	}
}
