using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lidgren.Network;

namespace Gravity
{
    /// <summary>
    /// The studio's additions to Lidgren's NetBuffer: dates and time spans, whole objects and
    /// lists (public fields in declaration order), nested messages, and the delta of a dictionary
    /// of messages against the copy last sent.
    /// </summary>
    public static class NetBufferExtension
    {
        public static void Write(this NetBuffer buffer, DateTime value)
        {
            buffer.Write(value.ToBinary());
        }

        public static DateTime ReadDateTime(this NetBuffer buffer)
        {
            return DateTime.FromBinary(buffer.ReadInt64());
        }

        /// <summary>
        /// A time span travels as its ticks, as WriteObject writes a TimeSpan field.
        /// </summary>
        public static TimeSpan ReadTimeSpan(this NetBuffer buffer)
        {
            return TimeSpan.FromTicks(buffer.ReadInt64());
        }

        public static void WriteObject(this NetBuffer buffer, object obj)
        {
            WriteValue(buffer, obj.GetType(), obj);
        }

        public static object ReadObject(this NetBuffer buffer, Type type)
        {
            return ReadValue(buffer, type);
        }

        /// <summary>
        /// The whole list: its count, then each element.
        /// </summary>
        public static void WriteCollection<T>(this NetBuffer buffer, List<T> list)
        {
            buffer.Write(list.Count);
            foreach (T item in list)
            {
                WriteValue(buffer, typeof(T), item);
            }
        }

        /// <summary>
        /// Replaces the list's content with the list read.
        /// </summary>
        public static void ReadCollection<T>(this NetBuffer buffer, List<T> list)
        {
            list.Clear();
            for (int count = buffer.ReadInt32(); count > 0; count--)
            {
                list.Add((T)ReadValue(buffer, typeof(T)));
            }
        }

        public static void WriteMessage(this NetBuffer buffer, IMessage message)
        {
            message.Serialize(buffer);
        }

        public static void ReadMessage(this NetBuffer buffer, IMessage message)
        {
            message.Deserialize(buffer);
        }

        /// <summary>
        /// Writes how current differs from lastSent: the keys removed, the entries added (a value
        /// replaced by another object counts as removed and added), then the entries whose value
        /// has dirty fields; each value goes as its own dirty-flag delta. lastSent then becomes a
        /// copy of current.
        /// </summary>
        public static void WriteMessageDictionaryDelta<K, V>(this NetBuffer buffer, IDictionary<K, V> current, IDictionary<K, V> lastSent)
            where V : IMessage, IMarkable
        {
            var removed = lastSent.Where(x => !Holds(current, x)).ToList();
            var added = current.Where(x => !Holds(lastSent, x)).ToList();
            var changed = current.Where(x => Holds(lastSent, x) && x.Value.DirtyFlags != 0).ToList();

            buffer.Write(removed.Count);
            foreach (var pair in removed)
            {
                WriteValue(buffer, typeof(K), pair.Key);
            }
            foreach (var entries in new[] { added, changed })
            {
                buffer.Write(entries.Count);
                foreach (var pair in entries)
                {
                    WriteValue(buffer, typeof(K), pair.Key);
                    pair.Value.Serialize(buffer);
                }
            }

            lastSent.Clear();
            foreach (var pair in current)
            {
                lastSent.Add(pair.Key, pair.Value);
            }
        }

        private static bool Holds<K, V>(IDictionary<K, V> dictionary, KeyValuePair<K, V> pair)
        {
            return dictionary.TryGetValue(pair.Key, out V value) && ReferenceEquals(value, pair.Value);
        }

        /// <summary>
        /// Applies a delta written by WriteMessageDictionaryDelta to target.
        /// </summary>
        public static void ReadMessageDictionaryDelta<K, V>(this NetBuffer buffer, IDictionary<K, V> target)
            where V : IMessage, new()
        {
            for (int count = buffer.ReadInt32(); count > 0; count--)
            {
                target.Remove((K)ReadValue(buffer, typeof(K)));
            }
            for (int count = buffer.ReadInt32(); count > 0; count--)
            {
                K key = (K)ReadValue(buffer, typeof(K));
                V value = new V();
                value.Deserialize(buffer);
                target.Add(key, value);
            }
            for (int count = buffer.ReadInt32(); count > 0; count--)
            {
                target[(K)ReadValue(buffer, typeof(K))].Deserialize(buffer);
            }
        }

        /// <summary>
        /// Enums go as Int32, a time span as its ticks; a list or dictionary as a presence flag,
        /// its count and its items; any other object as a presence flag and its public fields.
        /// </summary>
        private static void WriteValue(NetBuffer buffer, Type type, object value)
        {
            if (type.IsEnum)
            {
                buffer.Write(Convert.ToInt32(value));
                return;
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: buffer.Write((bool)value); return;
                case TypeCode.Int32: buffer.Write((int)value); return;
                case TypeCode.Int64: buffer.Write((long)value); return;
                case TypeCode.String: buffer.Write((string)value); return;
            }
            if (type == typeof(TimeSpan))
            {
                buffer.Write(((TimeSpan)value).Ticks);
                return;
            }

            buffer.Write(value != null);
            if (value == null)
            {
                return;
            }
            Type[] itemTypes = type.GetGenericArguments();
            if (value is IDictionary dictionary)
            {
                buffer.Write(dictionary.Count);
                foreach (DictionaryEntry entry in dictionary)
                {
                    WriteValue(buffer, itemTypes[0], entry.Key);
                    WriteValue(buffer, itemTypes[1], entry.Value);
                }
            }
            else if (value is IList list)
            {
                buffer.Write(list.Count);
                foreach (object item in list)
                {
                    WriteValue(buffer, itemTypes[0], item);
                }
            }
            else
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    WriteValue(buffer, field.FieldType, field.GetValue(value));
                }
            }
        }

        private static object ReadValue(NetBuffer buffer, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.ToObject(type, buffer.ReadInt32());
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return buffer.ReadBoolean();
                case TypeCode.Int32: return buffer.ReadInt32();
                case TypeCode.Int64: return buffer.ReadInt64();
                case TypeCode.String: return buffer.ReadString();
            }
            if (type == typeof(TimeSpan))
            {
                return buffer.ReadTimeSpan();
            }

            if (!buffer.ReadBoolean())
            {
                return null;
            }
            object value = Activator.CreateInstance(type);
            Type[] itemTypes = type.GetGenericArguments();
            if (value is IDictionary dictionary)
            {
                for (int count = buffer.ReadInt32(); count > 0; count--)
                {
                    dictionary.Add(ReadValue(buffer, itemTypes[0]), ReadValue(buffer, itemTypes[1]));
                }
            }
            else if (value is IList list)
            {
                for (int count = buffer.ReadInt32(); count > 0; count--)
                {
                    list.Add(ReadValue(buffer, itemTypes[0]));
                }
            }
            else
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    field.SetValue(value, ReadValue(buffer, field.FieldType));
                }
            }
            return value;
        }
    }
}
