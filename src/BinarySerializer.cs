/*
 * Saves one object of type T to a file with BinaryFormatter and loads it back. Each call opens its
 * own FileStream and closes it in finally. Loading sends every type name in the stream through the
 * nested binder, so only allowed types are created. A SerializationException is printed and then
 * rethrown to the caller.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class BinarySerializer<T> : ISerializer<T>
{
	public void Serialize(T data, string fileName)
	{
		var fs = new FileStream(fileName, FileMode.Create);
		var formatter = new BinaryFormatter();
		try
		{
			formatter.Serialize(fs, data);
		}
		catch (System.Runtime.Serialization.SerializationException ex)
		{
			Console.WriteLine("Failed to serialize. Reason: " + ex.Message);
			throw;
		}
		finally
		{
			fs.Close();
		}
	}
	public T Deserialize(string fileName)
	{
		var fs = new FileStream(fileName, FileMode.Open);
		try
		{
			var formatter = new BinaryFormatter();
			// A rejected type throws SerializationException, which the catch below prints and
			// rethrows.
			formatter.Binder = new AllowedTypesBinder();
			return (T)formatter.Deserialize(fs);
		}
		catch (System.Runtime.Serialization.SerializationException ex)
		{
			Console.WriteLine("Failed to deserialize. Reason: " + ex.Message);
			throw;
		}
		finally
		{
			fs.Close();
		}
	}

	// Only the game's own data types, primitives, strings, arrays and generic collections of these may be read.
	private sealed class AllowedTypesBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			var type = Type.GetType(typeName + ", " + assemblyName);
			if (type == null || !IsAllowed(type))
			{
				throw new SerializationException("Type not allowed: " + typeName);
			}
			return type;
		}

		private static bool IsAllowed(Type type)
		{
			if (type.IsArray)
			{
				// Arrays are judged by their element type, so int[][] passes.
				return IsAllowed(type.GetElementType());
			}
			// A generic type passes only if it is defined in System.Collections.Generic and every
			// type argument also passes, so List<string> passes.
			if (type.IsGenericType)
			{
				var definition = type.GetGenericTypeDefinition();
				if (definition.Namespace != "System.Collections.Generic")
				{
					return false;
				}
				foreach (var argument in type.GetGenericArguments())
				{
					if (!IsAllowed(argument))
					{
						return false;
					}
				}
				return true;
			}
			// Any other type passes only if it is primitive, is string, or comes from this
			// serializer's assembly.
			return type.IsPrimitive || type == typeof(string) || type.Assembly == typeof(BinarySerializer<T>).Assembly;
		}
	}
}
