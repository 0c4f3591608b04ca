/*
 * Static helpers for GUIDs, cryptographically random integers, reflection by dotted property path,
 * method lookup and swapping. The property helpers split a path such as "A.B.C" on dots. They walk
 * public properties from the object's runtime type, using each property's declared type to look up
 * the next name.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Gravity
{
    /// <summary>
    /// General utilities
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Create a unique ID, 128 bit long
        /// the uniqueness is guaranteed across different machines 
        /// unless the difference time is too slow
        /// </summary>
        public static Guid GenerateGuid()
        {
            return Guid.NewGuid();
        }

        /// <summary>
        /// create a unique string ID, 128 bit long 
        /// the uniqueness is guranteed across different machines unless the 
        /// difference time is too slow
        /// </summary>
        /// <returns>String representative of a unique id created with Guid.NewGuid()</returns>
        public static string GenerateGuidString()
        {
            return Guid.NewGuid().ToString();
        }


        public static int GenerateRandomInt32()
        {
            // Four bytes from the cryptographic RNG are reinterpreted as an Int32, so any value
            // including negatives and zero can come back; NetworkObjectUtility.GenerateKey masks
            // and filters it.
            var buffer = new byte[4];
            var provider = new RNGCryptoServiceProvider();
            provider.GetBytes(buffer);
            var r = BitConverter.ToInt32(buffer, 0);
            return r;
        }



        public static PropertyInfo FindProperty(Type type, string propertyName)
        {
            // Returns the PropertyInfo of the last segment, or null as soon as any segment is
            // missing; for "Position.x" it finds Position on type, then x on Position's declared
            // type.
            var names = propertyName.Split('.');
            PropertyInfo pi = null;
            foreach(var item in names)
            {
                // GetProperty with only a name matches public properties, case-sensitively.
                pi = type.GetProperty(item);
                if(pi == null)
                {
                    return null;
                }
                type = pi.PropertyType;
            }

            return pi;
        }

        public static object GetPropertyValue(object obj, string propertyName)
        {
            if(obj == null)
            {
                throw new ArgumentNullException("obj is null");
            }

            if(string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException("propertyName is null");
            }

            // Each segment is read from the previous value; for "A.B" the result is obj.A.B.
            var names = propertyName.Split('.');
            var value = obj;
            var type = obj.GetType();
            foreach(var item in names)
            {
                // Lookup uses the declared PropertyType, so a property that exists only on a
                // derived runtime value of an intermediate is not found.
                var pi = type.GetProperty(item);
                if(pi == null)
                {
                    throw new System.ArgumentException(
                        string.Format("Failed to find property {0} in {1}", propertyName, obj));
                }
                // Once an intermediate value is null, lookup continues on declared types, so a
                // wrong name still throws but the returned value is null.
                if(value != null)
                {
                    value = pi.GetValue(value, null);
                }
                type = pi.PropertyType;
            }

            return value;
        }

        public static bool SetPropertyValue(object obj, string propertyName, object value)
        {
            if(obj == null)
            {
                throw new ArgumentNullException("obj is null");
            }

            if(string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException("propertyName is null");
            }

            // Walks the path like GetPropertyValue but also keeps the object that owns the final
            // property, so the last segment can be set on it.
            var names = propertyName.Split('.');
            var type = obj.GetType();
            var currentObj = obj;
            object parentObj = null;
            PropertyInfo pi = null;
            foreach(var item in names)
            {
                pi = type.GetProperty(item);
                if(pi == null)
                {
                    throw new System.ArgumentException(
                        string.Format("Failed to find property {0} in {1}", propertyName, obj));
                }
                // Assigned before stepping down, so after the loop it holds the owner of the last
                // segment; for "A.B", parentObj is obj.A and pi is B.
                parentObj = currentObj;
                if(currentObj != null)
                {
                    currentObj = pi.GetValue(currentObj, null);
                }
                type = pi.PropertyType;
            }
            // An intermediate value was null, so there is no instance to set the property on and
            // false is returned instead of throwing.
            if(parentObj == null)
            {
                return false;
            }

            pi.SetValue(parentObj, value, null);
            return true;
        }


        public static MethodInfo GetMethod(Type type, string name)
        {
            // Matches public and non-public instance methods by name, but not static ones.
            return type.GetMethod(name, 
                BindingFlags.Public 
                | BindingFlags.NonPublic
                | BindingFlags.Instance);
        }

        public static void Swap<T>(ref T lhs, ref T rhs)
        {
            T temp = lhs;
            lhs = rhs;
            rhs = temp;
        }
    }
}
