// Stand-in for TNet's Serialization (Tasharen Networking), the part that the project's own TNet.BinaryExtensions
// calls: a 32-bit count and a small type-tagged encoding of values. Used only locally (nothing is sent).
using System;
using System.IO;
using UnityEngine;

namespace TNet
{
    public static class Serialization
    {
        enum Tag : byte
        {
            Null, Bool, Byte, Short, Int, Long, Float, Double, String, Bytes,
            Vector2, Vector3, Vector4, Quaternion, Color, Color32, Array
        }

        public static void WriteInt(BinaryWriter bw, int value) => bw.Write(value);

        public static int ReadInt(BinaryReader reader) => reader.ReadInt32();

        public static void WriteObject(BinaryWriter bw, object obj)
        {
            switch (obj)
            {
                case null: bw.Write((byte)Tag.Null); break;
                case bool b: bw.Write((byte)Tag.Bool); bw.Write(b); break;
                case byte b: bw.Write((byte)Tag.Byte); bw.Write(b); break;
                case short s: bw.Write((byte)Tag.Short); bw.Write(s); break;
                case int i: bw.Write((byte)Tag.Int); bw.Write(i); break;
                case long l: bw.Write((byte)Tag.Long); bw.Write(l); break;
                case float f: bw.Write((byte)Tag.Float); bw.Write(f); break;
                case double d: bw.Write((byte)Tag.Double); bw.Write(d); break;
                case string s: bw.Write((byte)Tag.String); bw.Write(s); break;
                case byte[] bytes: bw.Write((byte)Tag.Bytes); WriteInt(bw, bytes.Length); bw.Write(bytes); break;
                case Vector2 v: bw.Write((byte)Tag.Vector2); bw.Write(v.x); bw.Write(v.y); break;
                case Vector3 v: bw.Write((byte)Tag.Vector3); bw.Write(v.x); bw.Write(v.y); bw.Write(v.z); break;
                case Vector4 v: bw.Write((byte)Tag.Vector4); bw.Write(v.x); bw.Write(v.y); bw.Write(v.z); bw.Write(v.w); break;
                case Quaternion q: bw.Write((byte)Tag.Quaternion); bw.Write(q.x); bw.Write(q.y); bw.Write(q.z); bw.Write(q.w); break;
                case Color c: bw.Write((byte)Tag.Color); bw.Write(c.r); bw.Write(c.g); bw.Write(c.b); bw.Write(c.a); break;
                case Color32 c: bw.Write((byte)Tag.Color32); bw.Write(c.r); bw.Write(c.g); bw.Write(c.b); bw.Write(c.a); break;
                case object[] arr:
                    bw.Write((byte)Tag.Array);
                    WriteInt(bw, arr.Length);
                    foreach (var o in arr) WriteObject(bw, o);
                    break;
                // Lists, dictionaries and other classes throw here in this stub, while TNet's own
                // serializer also writes those types.
                default: throw new NotSupportedException("TNet stand-in cannot serialize " + obj.GetType().FullName);
            }
        }

        public static object ReadObject(BinaryReader reader)
        {
            var tag = (Tag)reader.ReadByte();
            switch (tag)
            {
                case Tag.Null: return null;
                case Tag.Bool: return reader.ReadBoolean();
                case Tag.Byte: return reader.ReadByte();
                case Tag.Short: return reader.ReadInt16();
                case Tag.Int: return reader.ReadInt32();
                case Tag.Long: return reader.ReadInt64();
                case Tag.Float: return reader.ReadSingle();
                case Tag.Double: return reader.ReadDouble();
                case Tag.String: return reader.ReadString();
                case Tag.Bytes: return reader.ReadBytes(ReadLength(reader));
                case Tag.Vector2: return new Vector2(reader.ReadSingle(), reader.ReadSingle());
                case Tag.Vector3: return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                case Tag.Vector4: return new Vector4(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                case Tag.Quaternion: return new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                case Tag.Color: return new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                case Tag.Color32: return new Color32(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
                case Tag.Array:
                    var arr = new object[ReadLength(reader)];
                    for (int i = 0; i < arr.Length; i++) arr[i] = ReadObject(reader);
                    return arr;
                default: throw new InvalidDataException("Unknown TNet value tag: " + (byte)tag);
            }
        }

        static int ReadLength(BinaryReader reader)
        {
            int count = ReadInt(reader);
            if (count < 0) throw new InvalidDataException("Invalid length: " + count);
            return count;
        }
    }
}
