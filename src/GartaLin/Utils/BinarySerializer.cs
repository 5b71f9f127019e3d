/*
 * Writes an object graph to a file as one-byte type tags, each followed by its payload, and reads
 * it back through the same recursive walk. Serialize and Deserialize open the file and hand the
 * stream to Write and Read, which recurse through hashtables, arrays and [Serializable] objects.
 * CheckDeserialize only tests whether a complete read succeeds. Object fields are stored by name,
 * so on reading, a stored field the type no longer has is skipped, and a field with no stored
 * value keeps zero or null.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace GartaLin.Utils
{
    /// <summary>
    /// Сохранение объектов в двоичный файл: простые типы, строки, массивы, Hashtable
    /// и [Serializable] классы и структуры (их поля по именам).
    /// </summary>
    public class BinarySerializer
    {
        /// <summary>
        /// Each member's value is the byte written to the file, so renumbering or reordering
        /// members changes how files that already exist are read.
        /// </summary>
        private enum eTag : byte { NULL, BOOL, INT, FLOAT, STRING, HASHTABLE, ARRAY, OBJECT, DOUBLE, LONG }

        public static void Serialize(string path, object obj)
        {
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                Write(writer, obj);
            }
        }

        public static object Deserialize(string path)
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                return Read(reader);
            }
        }

        /// <summary>
        /// Reads the whole file and discards the result. Any exception gives false, whether from a
        /// missing file, an unknown type name, an unknown tag or a stream that ends early.
        /// </summary>
        public static bool CheckDeserialize(string path)
        {
            try
            {
                Deserialize(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void Write(BinaryWriter writer, object obj)
        {
            switch (obj)
            {
                case null: writer.Write((byte)eTag.NULL); break;
                case bool b: writer.Write((byte)eTag.BOOL); writer.Write(b); break;
                case int i: writer.Write((byte)eTag.INT); writer.Write(i); break;
                case float f: writer.Write((byte)eTag.FLOAT); writer.Write(f); break;
                case double d: writer.Write((byte)eTag.DOUBLE); writer.Write(d); break;
                case long l: writer.Write((byte)eTag.LONG); writer.Write(l); break;
                // BinaryWriter writes the string with a length prefix, which ReadString consumes
                // on the way back.
                case string s: writer.Write((byte)eTag.STRING); writer.Write(s); break;
                case Hashtable table:
                    writer.Write((byte)eTag.HASHTABLE);
                    // The count is written first so that Read knows how many key/value pairs
                    // follow. Every key and value carries its own tag, so a table with mixed types
                    // reads back with the same types.
                    writer.Write(table.Count);
                    foreach (DictionaryEntry entry in table)
                    {
                        Write(writer, entry.Key);
                        Write(writer, entry.Value);
                    }
                    break;
                case Array array:
                    writer.Write((byte)eTag.ARRAY);
                    // The element type's full name lets Read recreate an array of the same element
                    // type. For example, new int[] {1, 2, 3} is written as ARRAY, "System.Int32",
                    // 3, then three INT entries.
                    writer.Write(array.GetType().GetElementType().FullName);
                    writer.Write(array.Length);
                    foreach (var item in array)
                    {
                        Write(writer, item);
                    }
                    break;
                default:
                    var type = obj.GetType();
                    // IsSerializable is true for types marked [Serializable]. For any other type
                    // an ArgumentException is thrown, and the tags already written for enclosing
                    // values stay in the file.
                    if (!type.IsSerializable)
                    {
                        throw new ArgumentException("Not serializable: " + type);
                    }
                    writer.Write((byte)eTag.OBJECT);
                    writer.Write(type.FullName);
                    var fields = Fields(type);
                    writer.Write(fields.Length);
                    foreach (var field in fields)
                    {
                        writer.Write(field.Name);
                        // Each field value goes through Write again, so a nested object, array or
                        // table is written inline right after its field name.
                        Write(writer, field.GetValue(obj));
                    }
                    break;
            }
        }

        private static object Read(BinaryReader reader)
        {
            switch ((eTag)reader.ReadByte())
            {
                case eTag.NULL: return null;
                case eTag.BOOL: return reader.ReadBoolean();
                case eTag.INT: return reader.ReadInt32();
                case eTag.FLOAT: return reader.ReadSingle();
                case eTag.DOUBLE: return reader.ReadDouble();
                case eTag.LONG: return reader.ReadInt64();
                case eTag.STRING: return reader.ReadString();
                case eTag.HASHTABLE:
                    var table = new Hashtable();
                    // The count is read once into i and counted down, so a count of zero or less
                    // gives an empty table.
                    for (int i = reader.ReadInt32(); i > 0; i--)
                    {
                        // The key is read before the value, matching the order in which Write
                        // emits them.
                        var key = Read(reader);
                        table[key] = Read(reader);
                    }
                    return table;
                case eTag.ARRAY:
                    // C# evaluates arguments left to right, so the type name is read before the
                    // length, matching the order Write used.
                    var array = Array.CreateInstance(FindType(reader.ReadString()), reader.ReadInt32());
                    for (int i = 0; i < array.Length; i++)
                    {
                        array.SetValue(Read(reader), i);
                    }
                    return array;
                case eTag.OBJECT:
                    var type = FindType(reader.ReadString());
                    // GetUninitializedObject creates the instance without running any constructor
                    // or field initializer. That is why fields missing from the file stay zero or
                    // null.
                    var obj = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                    for (int i = reader.ReadInt32(); i > 0; i--)
                    {
                        // The value is read even when the current type has no field of that name,
                        // which keeps the stream aligned for the entries that follow; the value is
                        // then dropped.
                        var field = type.GetField(reader.ReadString(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        var value = Read(reader);
                        if (field != null)
                        {
                            field.SetValue(obj, value);
                        }
                    }
                    return obj;
                default:
                    // A byte that matches no tag ends the read with InvalidDataException.
                    throw new InvalidDataException("Broken file");
            }
        }

        private static FieldInfo[] Fields(Type type)
        {
            // GetFields with NonPublic returns the type's own private fields and the public and
            // protected fields of its bases, but not private fields declared in base classes, so
            // those are neither written nor restored. Fields marked [NonSerialized] are left out.
            return Array.FindAll(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic), f => !f.IsNotSerialized);
        }

        private static Type FindType(string name)
        {
            // Type.GetType with a bare full name searches only the calling assembly and the core
            // library. In the fallback, throwOnError is true, so an unknown name throws instead of
            // giving null.
            return Type.GetType(name) ?? typeof(BinarySerializer).Assembly.GetType(name, true);
        }
    }
}
