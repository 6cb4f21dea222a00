/*
 * Binary serialization of values. Externalizable types write and read their own fields, while
 * ExtUtil picks an encoding from the runtime type when writing and from a requested Type when
 * reading. Strings, nullable values and tagged values start with a presence byte. Tagged values
 * also carry the type's full name, which is resolved through a PrototypeFactory, its shared static
 * helper and this assembly before falling back to Type.GetType. Reads must follow writes call for
 * call, because nothing in the stream marks where one value ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace TorriTia.Core.Util.Externalizable
{
	/// <summary>
	/// A type that writes its own fields to a binary stream and reads them back in the same order.
	/// </summary>
	public interface Externalizable
	{
		void ReadExternal(BinaryReader dataIn, PrototypeFactory pf);

		void WriteExternal(BinaryWriter dataOut);
	}

	/// <summary>
	/// Finds the type named in a stream so that tagged values can be rebuilt.
	/// </summary>
	public class PrototypeFactory
	{
		/// <summary>
		/// Shared by every factory instance; GetClass uses it as a second table.
		/// </summary>
		private static PrototypeFactory staticHelper;

		private readonly Dictionary<string, Type> prototypes = new Dictionary<string, Type>();

		public static void setStaticHelper(PrototypeFactory helper)
		{
			staticHelper = helper;
		}

		public virtual void AddClass(Type t)
		{
			// The key is the full name, the same string WriteTagged writes. Adding a type with the
			// same full name replaces the earlier one.
			prototypes[t.FullName] = t;
		}

		public virtual Type GetClass(string name)
		{
			Type t;
			// Lookup order is this table, then the helper's table, then this assembly. The helper
			// is skipped when it is this instance. A null result lets ReadTagged fall back to
			// Type.GetType.
			if (prototypes.TryGetValue(name, out t))
				return t;
			if (staticHelper != null && staticHelper != this && staticHelper.prototypes.TryGetValue(name, out t))
				return t;
			return typeof(PrototypeFactory).Assembly.GetType(name);
		}
	}

	public class PrototypeFactoryDeprecated : PrototypeFactory
	{
	}

	/// <summary>
	/// The model's own externalizable types, registered once by the XForms module.
	/// </summary>
	public class ModelPrototypeFactoryDefaults : PrototypeFactory
	{
		public ModelPrototypeFactoryDefaults()
		{
			foreach (Type t in typeof(ModelPrototypeFactoryDefaults).Assembly.GetTypes())
			{
				// Prefix match, so types in nested namespaces such as TorriTia.Core.Model.Instance
				// are registered too.
				if (!t.IsAbstract && !t.IsInterface && typeof(Externalizable).IsAssignableFrom(t)
					&& t.Namespace != null && t.Namespace.StartsWith("TorriTia.Core.Model"))
				{
					AddClass(t);
				}
			}
		}
	}

	/// <summary>
	/// Marks a list whose items are written with their type tag.
	/// </summary>
	public class ExtWrapList
	{
		public IList Val;
		public Type ItemType;

		/// <summary>
		/// Reading form: only ItemType is set, and Val stays null.
		/// </summary>
		public ExtWrapList(Type itemType)
		{
			ItemType = itemType;
		}

		/// <summary>
		/// Writing form: Write passes Val to the list branch. ItemType stays null.
		/// </summary>
		public ExtWrapList(IList val)
		{
			Val = val;
		}
	}

	/// <summary>
	/// Marks a value written with its type name first.
	/// </summary>
	public class ExtWrapTagged
	{
		public object Val;

		public ExtWrapTagged()
		{
		}

		public ExtWrapTagged(object val)
		{
			Val = val;
		}
	}

	/// <summary>
	/// Reading and writing of primitive values, nullable values, lists and externalizable objects.
	/// </summary>
	public static class ExtUtil
	{
		public static string ReadString(BinaryReader dataIn)
		{
			// A false byte means null. Otherwise BinaryReader's length-prefixed string follows, as
			// WriteString writes it.
			return dataIn.ReadBoolean() ? dataIn.ReadString() : null;
		}

		public static void WriteString(BinaryWriter dataOut, string s)
		{
			dataOut.Write(s != null);
			if (s != null)
				dataOut.Write(s);
		}

		public static long ReadLong(BinaryReader dataIn)
		{
			return dataIn.ReadInt64();
		}

		public static void WriteLong(BinaryWriter dataOut, long l)
		{
			dataOut.Write(l);
		}

		public static int ReadInt(BinaryReader dataIn)
		{
			return dataIn.ReadInt32();
		}

		public static int ReadNumeric(BinaryReader dataIn)
		{
			return ReadInt(dataIn);
		}

		/// <summary>
		/// The bounds only document the expected range; the value is stored as a full int.
		/// </summary>
		public static int ReadNumeric(BinaryReader dataIn, int min, int max)
		{
			return ReadInt(dataIn);
		}

		public static void WriteNumeric(BinaryWriter dataOut, int i)
		{
			dataOut.Write(i);
		}

		public static bool ReadBool(BinaryReader dataIn)
		{
			return dataIn.ReadBoolean();
		}

		public static double ReadDouble(BinaryReader dataIn)
		{
			return dataIn.ReadDouble();
		}

		public static void WriteDouble(BinaryWriter dataOut, double d)
		{
			dataOut.Write(d);
		}

		public static DateTime ReadDate(BinaryReader dataIn)
		{
			// Only ticks are stored, so the value read back has Kind Unspecified.
			return new DateTime(dataIn.ReadInt64());
		}

		public static void WriteDate(BinaryWriter dataOut, DateTime d)
		{
			dataOut.Write(d.Ticks);
		}

		public static T Read<T>(BinaryReader dataIn)
		{
			// No factory is passed, so tagged list items resolve only through Type.GetType.
			return (T)Read(dataIn, typeof(T), null);
		}

		public static object Read(BinaryReader dataIn, ExtWrapTagged wrapper, PrototypeFactory pf)
		{
			// The wrapper only selects this overload; it expects a flag, a type name and a value.
			return ReadTagged(dataIn, pf);
		}

		public static object ReadNullable(BinaryReader dataIn, PrototypeFactory pf, Type type)
		{
			// A non-null string read here has two flags, this one and ReadString's own, matching
			// WriteNullable followed by WriteString.
			return dataIn.ReadBoolean() ? Read(dataIn, type, pf) : null;
		}

		public static void WriteNullable(BinaryWriter dataOut, object o)
		{
			dataOut.Write(o != null);
			if (o != null)
				Write(dataOut, o);
		}

		public static void WriteData(object o, BinaryWriter dataOut)
		{
			Write(dataOut, o);
		}

		public static void WriteString(string s, BinaryWriter dataOut)
		{
			WriteString(dataOut, s);
		}

		public static void WriteNumeric(int i, BinaryWriter dataOut)
		{
			WriteNumeric(dataOut, i);
		}

		/// <summary>
		/// min and max are ignored; the same four bytes are written as by WriteNumeric.
		/// </summary>
		public static void WriteNumeric(int i, int min, int max, BinaryWriter dataOut)
		{
			dataOut.Write(i);
		}

		public static void WriteNullable(object o, BinaryWriter dataOut)
		{
			WriteNullable(dataOut, o);
		}

		public static object Read(BinaryReader dataIn, ExtWrapList wrapper, PrototypeFactory pf)
		{
			// Items are still read through their tags; ItemType only fixes the element type of the
			// List created.
			return Read(dataIn, typeof(List<>).MakeGenericType(wrapper.ItemType), pf);
		}

		public static object Read(BinaryReader dataIn, Type type, PrototypeFactory pf)
		{
			// A string carries a presence flag. The other primitives are fixed width: int 4 bytes,
			// bool 1, long, double and DateTime 8.
			if (type == typeof(string)) return ReadString(dataIn);
			if (type == typeof(int)) return dataIn.ReadInt32();
			if (type == typeof(long)) return dataIn.ReadInt64();
			if (type == typeof(bool)) return dataIn.ReadBoolean();
			if (type == typeof(double)) return dataIn.ReadDouble();
			if (type == typeof(DateTime)) return new DateTime(dataIn.ReadInt64());
			if (typeof(IList).IsAssignableFrom(type))
			{
				// A count of zero or less gives an empty list.
				int count = dataIn.ReadInt32();
				// The list type needs a public parameterless constructor.
				IList list = (IList)Activator.CreateInstance(type);
				for (int i = 0; i < count; i++)
				{
					list.Add(ReadTagged(dataIn, pf));
				}
				return list;
			}
			if (typeof(Externalizable).IsAssignableFrom(type))
			{
				// Needs a parameterless constructor. ReadExternal then reads fields in the order
				// its WriteExternal wrote them.
				Externalizable e = (Externalizable)Activator.CreateInstance(type);
				e.ReadExternal(dataIn, pf);
				return e;
			}
			throw new NotSupportedException("Cannot read type " + type);
		}

		private static object ReadTagged(BinaryReader dataIn, PrototypeFactory pf)
		{
			// False means null, and no name or value follows.
			if (!dataIn.ReadBoolean())
				return null;
			string name = dataIn.ReadString();
			Type t = (pf != null ? pf.GetClass(name) : null) ?? Type.GetType(name);
			return Read(dataIn, t, pf);
		}

		private static void WriteTagged(BinaryWriter dataOut, object o)
		{
			dataOut.Write(o != null);
			if (o != null)
			{
				dataOut.Write(o.GetType().FullName);
				Write(dataOut, o);
			}
		}

		public static void Write(BinaryWriter dataOut, object o)
		{
			// Null falls into the string branch and writes a single false byte. Example: a list
			// [1, "a"] writes count 2, then true, "System.Int32", 4 bytes, then true,
			// "System.String", true, "a".
			if (o is ExtWrapList) Write(dataOut, ((ExtWrapList)o).Val);
			else if (o is ExtWrapTagged) WriteTagged(dataOut, ((ExtWrapTagged)o).Val);
			else if (o == null || o is string) WriteString(dataOut, (string)o);
			else if (o is int) dataOut.Write((int)o);
			else if (o is long) dataOut.Write((long)o);
			else if (o is bool) dataOut.Write((bool)o);
			else if (o is double) dataOut.Write((double)o);
			else if (o is DateTime) dataOut.Write(((DateTime)o).Ticks);
			else if (o is Externalizable) ((Externalizable)o).WriteExternal(dataOut);
			else if (o is IList)
			{
				IList l = (IList)o;
				dataOut.Write(l.Count);
				// Each item is tagged, so one list may mix types; a null item writes only a false
				// byte.
				foreach (object item in l) WriteTagged(dataOut, item);
			}
			else throw new NotSupportedException("Cannot write type " + o.GetType());
		}
	}
}
