// ValueConverterProvider: finds a value converter by its name among the IValueConverter classes of the game.
using System;
using System.Collections.Generic;

namespace Gravity.DataBinding
{
    public class ValueConverterProvider
    {
        private ValueConverterProvider()
        {
            // Scans only the assembly that holds this class. Each concrete IValueConverter there
            // needs a public parameterless constructor, or Activator.CreateInstance throws and the
            // provider is never built.
            foreach (var type in typeof(ValueConverterProvider).Assembly.GetTypes())
            {
                if (typeof(IValueConverter).IsAssignableFrom(type) && !type.IsInterface && !type.IsAbstract)
                {
                    var converter = (IValueConverter)Activator.CreateInstance(type);
                    // When two converters share a Name, only the one met last in GetTypes order is
                    // kept.
                    converters[converter.Name] = converter;
                }
            }
        }

        public static ValueConverterProvider Instance { get { return Nested.instance; } }

        private class Nested
        {
            /// <summary>
            /// Built on the first use of Instance, so the scan runs once per application domain.
            /// </summary>
            internal static readonly ValueConverterProvider instance = new ValueConverterProvider();
        }

        private readonly Dictionary<string, IValueConverter> converters = new Dictionary<string, IValueConverter>();

        /// <summary>
        /// Null for an unknown name.
        /// </summary>
        public IValueConverter GetValueConverter(string name)
        {
            IValueConverter converter;
            // A null name throws ArgumentNullException instead of returning null.
            converters.TryGetValue(name, out converter);
            return converter;
        }
    }
}
