/*
 * Uses reflection to print C# source text to the console: a Copy method with backing fields and
 * getters for ItemEffectModel, and a bindable wrapper class for BaseSkillModel. Both generators
 * walk the model's public instance properties and emit one member per property. The wrapper
 * generator turns CLR type names into C# keywords through GetCSharpTypeName. FirstCharToLower and
 * GetDefaultValue are standalone text helpers for identifiers and default-value literals.
 */
using UnityEngine;
using System.Reflection;
using Newtonsoft.Json;
using System;
using System.Text;


public class ModelWrapperEditorHelper
{
    /// <summary>
    /// Parallel to CSharpTypeNames: entry i here is the CLR full name for keyword i there, so both
    /// arrays must keep the same order and length.
    /// </summary>
    static public readonly string[] UniversalTypeNames = {
        "System.Boolean",
        "System.Byte",
        "System.SByte",
        "System.Char",
        "System.Decimal",
        "System.Double",
        "System.Single",
        "System.Int32",
        "System.UInt32",
        "System.Int64",
        "System.UInt64",
        "System.Object",
        "System.Int16",
        "System.UInt16",
        "System.String"
    };

    static public readonly string[] CSharpTypeNames = {
        "bool", 
        "byte", 
        "sbyte", 
        "char", 
        "decimal", 
        "double", 
        "float", 
        "int", 
        "uint", 
        "long",
        "ulong",
        "object", 
        "short", 
        "ushort", 
        "string"
    };

    public static string GetCSharpTypeName(System.Type type)
    {
        // Example: typeof(float).FullName is System.Single at index 6, giving float; an unlisted
        // type such as a generic list falls back to its bare Name, List`1, without namespace or
        // arguments.
        var result = Array.FindIndex(UniversalTypeNames, (x => x == type.FullName));
        if (result == -1)
        {
            return type.Name;
        }

        return CSharpTypeNames[result];
    }

    private static void OutputCopyCode()
    {
        var model = typeof(ItemEffectModel);

        StringBuilder builder = new StringBuilder();

        var propertyInfos = model.GetProperties(BindingFlags.Public | BindingFlags.Instance);


        builder.AppendLine("\tpublic void Copy(ItemEffectModel target)");
        builder.AppendLine("\t{");
        foreach (var info in propertyInfos)
        {
            // Emits one assignment per property, copying from the argument into this instance.
            builder.AppendLine(string.Format("\t\tthis.{0} = target.{1};", info.Name, info.Name));
        }
        builder.AppendLine("\t}");



        builder.AppendLine("\t{");
        foreach (var info in propertyInfos)
        {
            // Field types use the CLR short name, e.g. Int32 rather than int, and field names are
            // the property name fully lowercased.
            builder.AppendLine(string.Format("\t\tprivate {0} {1};", info.PropertyType.Name, info.Name.ToLower()));
        }

        builder.AppendLine();
        foreach (var info in propertyInfos)
        {
            builder.AppendLine();
            builder.AppendLine(string.Format("\t\tpublic {0} {1}", info.PropertyType.Name, info.Name));
            builder.AppendLine("\t\t{");
            // Literal braces are passed in as format arguments because string.Format reads braces
            // in the format string as placeholders.
            builder.AppendLine(string.Format("\t\t\tget {0}return sourceModel != null ? sourceModel.{1} : {2};{2}", "{", info.Name, "}"));
            builder.AppendLine("\t\t}");
        }

        builder.AppendLine("\t}");

        System.Console.Write(builder.ToString());
    }

    private static void OutputWrapperCode()
    {
        var model = typeof(BaseSkillModel);

        StringBuilder builder = new StringBuilder();

        var propertyInfos = model.GetProperties(BindingFlags.Public | BindingFlags.Instance);

        // For BaseSkillModel this yields the class name BaseSkillModelWrapper.
        string wrapperTypeName = model.Name + "Wrapper";

        builder.AppendLine("// Auto generated");
        builder.AppendLine(string.Format("public class {0} : BindableObject", wrapperTypeName ));
        builder.AppendLine("{");

        builder.AppendLine(string.Format("\t\tprivate {0} {1};", model.Name, "sourceModel" ));

        builder.AppendLine("\t\tprivate bool isDummySource;");
        builder.AppendLine();

        builder.AppendLine("\t\tpublic bool ValidSource");
        builder.AppendLine("\t\t{");
        builder.AppendLine("\t\t\tget {return !isDummySource;}");
        builder.AppendLine("\t\t}");
        builder.AppendLine();


        builder.AppendLine(string.Format("\t\tpublic {0} SourceModel", model.Name));
        builder.AppendLine("\t\t{");
        builder.AppendLine("\t\t\tget {return sourceModel;}");
        builder.AppendLine("\t\t}");



        foreach (var info in propertyInfos)
        {
            builder.AppendLine();
            builder.AppendLine(string.Format("\t\tpublic {0} {1}", GetCSharpTypeName(info.PropertyType), info.Name ));
            builder.AppendLine("\t\t{");
            // Each generated property is read-only and forwards to sourceModel, which the emitted
            // ReplaceSource keeps non-null.
            builder.AppendLine(string.Format("\t\t\tget {0}return sourceModel.{1};{2}", "{", info.Name, "}" ));
            builder.AppendLine("\t\t}");
            
        }


        builder.AppendLine();
        builder.AppendLine(string.Format("\tpublic {0}({1} source)", wrapperTypeName, model.Name ));
        builder.AppendLine("\t{");
        builder.AppendLine("\t\tReplaceSource(source);");
        builder.AppendLine("\t}");

        builder.AppendLine();

        // The emitted overload is what gets subscribed to the source's PropertyChanged event, so
        // that event must carry an object and a string; it re-raises the change on the wrapper.
        builder.AppendLine("\tprivate void NotifyPropertyChanged(object arg1, string arg2)");
        builder.AppendLine("\t{");
        builder.AppendLine("\t\tNotifyPropertyChanged(arg2);");
        builder.AppendLine("\t}");

        builder.AppendLine();
        // The emitted ReplaceSource first unsubscribes from the old model so it no longer drives
        // the wrapper. Given null, it substitutes a new default instance and flags it through
        // isDummySource. It then subscribes and notifies every property.
        builder.AppendLine(string.Format("\tpublic void ReplaceSource({0} source)", model.Name ));
        builder.AppendLine("\t{");
        builder.AppendLine("\t\t if (sourceModel != null)");
        builder.AppendLine("\t\t{");
        builder.AppendLine("\t\t\tsourceModel.PropertyChanged -= NotifyPropertyChanged;");
        builder.AppendLine("\t\t}");
        builder.AppendLine("\t\tsourceModel = source;");
        builder.AppendLine("\t\t if (sourceModel == null)");
        builder.AppendLine("\t\t{");
        builder.AppendLine("\t\t\t// Create dummy source");
        builder.AppendLine("\t\t\tisDummySource = true;");
        builder.AppendLine(string.Format("\t\t\tsourceModel = new {0}();", model.Name));
        builder.AppendLine("\t\t}");
        builder.AppendLine("\t\t else");
        builder.AppendLine("\t\t{");
        builder.AppendLine("\t\t\tisDummySource = false;");
        builder.AppendLine("\t\t}");

        builder.AppendLine("\t\t if (sourceModel != null)");
        builder.AppendLine("\t\t{");
        builder.AppendLine("\t\t\tsourceModel.PropertyChanged += NotifyPropertyChanged;");
        builder.AppendLine("\t\t}");
        builder.AppendLine("\t\tNotifyAllPropertiesChanged();");
        builder.AppendLine("\t}");

        builder.AppendLine("}");

        System.Console.Write(builder.ToString());
    }




    public static string FirstCharToLower(string source)
    {
        // Source must hold at least one character, since Substring throws on an empty string;
        // "SourceModel" becomes "sourceModel".
        string firstChar = source.Substring(0, 1);
        firstChar = firstChar.ToLowerInvariant();
        var result = firstChar + source.Substring(1, source.Length - 1);
        return result;
    }

    public static string GetDefaultValue(Type t)
    {
        // Non-nullable value types are instantiated to their default and printed, e.g. int gives 0
        // and bool gives False; reference and Nullable types give the text null.
        if (t.IsValueType && Nullable.GetUnderlyingType(t) == null)
        {
            return Activator.CreateInstance(t).ToString();
        }

        return "null";
    }
}
