// Stand-in for TestStand's property objects (NationalInstruments.TestStand.Interop.API): an in-memory
// tree of containers, arrays, strings, numbers and booleans, addressed by lookup strings such as
// "PluginSpecific.Options.Directory" or "Profiles[0].ProfileName". One plain text format, one
// "lookup = value" line per leaf, serves files, .info files, raw results files and the clipboard.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace NationalInstruments.TestStand.Interop.API
{
    public enum PropertyValueTypes
    {
        PropValType_Number,
        PropValType_String,
        PropValType_Boolean,
        PropValType_Container
    }

    [Flags]
    public enum PropertyOptions
    {
        PropOption_InsertIfMissing = 1,
        PropOption_DoNothingIfExists = 2
    }

    public enum PropertyObjectFileTypes
    {
        FileType_GenericFile
    }

    public enum WriteFileFormat
    {
        WriteFileFormat_Ini
    }

    public enum TypeConflictHandlerTypes
    {
        ConflictHandler_Prompt,
        ConflictHandler_AutoResolve
    }

    public class PropertyObject
    {
        private PropertyValueTypes mType;
        private bool mIsArray;
        private string mString = "";
        private double mNumber;
        private bool mBoolean;
        private readonly List<string> mNames = new List<string>();
        private readonly Dictionary<string, PropertyObject> mFields = new Dictionary<string, PropertyObject>(StringComparer.OrdinalIgnoreCase);
        private readonly List<PropertyObject> mElements = new List<PropertyObject>();

        internal PropertyObject(PropertyValueTypes type, bool isArray)
        {
            mType = type;
            mIsArray = isArray;
        }

        #region Values

        /// <summary>
        /// The options argument is never read by the value getters, so nothing is coerced and
        /// asking for a number as a string throws, unlike TestStand, which coerces values when
        /// given its coercion option flags.
        /// </summary>
        public string GetValString(string lookupString, int options)
        {
            return Get(lookupString, PropertyValueTypes.PropValType_String).mString;
        }

        public bool GetValBoolean(string lookupString, int options)
        {
            return Get(lookupString, PropertyValueTypes.PropValType_Boolean).mBoolean;
        }

        public double GetValNumber(string lookupString, int options)
        {
            return Get(lookupString, PropertyValueTypes.PropValType_Number).mNumber;
        }

        public void SetValString(string lookupString, int options, string newValue)
        {
            var node = Set(lookupString, options, PropertyValueTypes.PropValType_String);
            if (node != null)
            {
                node.mString = newValue ?? "";
            }
        }

        public void SetValBoolean(string lookupString, int options, bool newValue)
        {
            var node = Set(lookupString, options, PropertyValueTypes.PropValType_Boolean);
            if (node != null)
            {
                node.mBoolean = newValue;
            }
        }

        public void SetValNumber(string lookupString, int options, double newValue)
        {
            var node = Set(lookupString, options, PropertyValueTypes.PropValType_Number);
            if (node != null)
            {
                node.mNumber = newValue;
            }
        }

        public bool Exists(string lookupString, int options)
        {
            return Resolve(lookupString, false) != null;
        }

        #endregion

        #region Sub-properties and arrays

        public PropertyObject GetPropertyObject(string lookupString, int options)
        {
            var node = Resolve(lookupString, (options & (int)PropertyOptions.PropOption_InsertIfMissing) != 0);
            if (node == null)
            {
                throw UnknownProperty(lookupString);
            }
            return node;
        }

        public void SetPropertyObject(string lookupString, int options, PropertyObject newValue)
        {
            var path = ParseLookup(lookupString);
            if (path.Count == 0)
            {
                throw UnknownProperty(lookupString);
            }
            var last = path[path.Count - 1];
            path.RemoveAt(path.Count - 1);
            var parent = Walk(path, (options & (int)PropertyOptions.PropOption_InsertIfMissing) != 0, lookupString);
            if (last is string)
            {
                parent.SetField((string)last, newValue);
            }
            else
            {
                parent.SetElement((int)last, newValue);
            }
        }

        public int GetNumElements()
        {
            return mElements.Count;
        }

        public PropertyObject GetPropertyObjectByOffset(int arrayOffset, int options)
        {
            if (arrayOffset < 0 || arrayOffset >= mElements.Count)
            {
                throw new ArgumentOutOfRangeException("arrayOffset", "Array index out of range: " + arrayOffset);
            }
            return mElements[arrayOffset];
        }

        public void SetPropertyObjectByOffset(int arrayOffset, int options, PropertyObject newValue)
        {
            SetElement(arrayOffset, newValue);
        }

        public PropertyObject Clone(string lookupString, int options)
        {
            return GetPropertyObject(lookupString, 0).DeepCopy();
        }

        #endregion

        #region Tree

        private PropertyObject DeepCopy()
        {
            var copy = new PropertyObject(mType, mIsArray) { mString = mString, mNumber = mNumber, mBoolean = mBoolean };
            foreach (var name in mNames)
            {
                copy.SetField(name, mFields[name].DeepCopy());
            }
            foreach (var element in mElements)
            {
                copy.mElements.Add(element.DeepCopy());
            }
            return copy;
        }

        private void SetField(string name, PropertyObject value)
        {
            if (mIsArray || mType != PropertyValueTypes.PropValType_Container)
            {
                mIsArray = false;
                mType = PropertyValueTypes.PropValType_Container;
                mElements.Clear();
            }
            if (!mFields.ContainsKey(name))
            {
                mNames.Add(name);
            }
            mFields[name] = value;
        }

        private void SetElement(int index, PropertyObject value)
        {
            mIsArray = true;
            while (mElements.Count <= index)
            {
                mElements.Add(new PropertyObject(PropertyValueTypes.PropValType_Container, false));
            }
            mElements[index] = value;
        }

        private PropertyObject Get(string lookupString, PropertyValueTypes type)
        {
            var node = Resolve(lookupString, false);
            if (node == null)
            {
                throw UnknownProperty(lookupString);
            }
            if (node.mIsArray || node.mType != type)
            {
                throw new InvalidOperationException("Property '" + lookupString + "' is not of the requested type.");
            }
            return node;
        }

        private PropertyObject Set(string lookupString, int options, PropertyValueTypes type)
        {
            var existing = Resolve(lookupString, false);
            if (existing != null && (options & (int)PropertyOptions.PropOption_DoNothingIfExists) != 0)
            {
                return null;
            }
            var node = existing ?? Resolve(lookupString, (options & (int)PropertyOptions.PropOption_InsertIfMissing) != 0);
            if (node == null)
            {
                throw UnknownProperty(lookupString);
            }
            node.mType = type;
            node.mIsArray = false;
            node.mNames.Clear();
            node.mFields.Clear();
            node.mElements.Clear();
            return node;
        }

        private PropertyObject Resolve(string lookupString, bool insert)
        {
            return Walk(ParseLookup(lookupString), insert, lookupString);
        }

        private PropertyObject Walk(List<object> path, bool insert, string lookupString)
        {
            var node = this;
            foreach (var step in path)
            {
                PropertyObject next = null;
                if (step is string)
                {
                    if (!node.mIsArray)
                    {
                        node.mFields.TryGetValue((string)step, out next);
                    }
                    if (next == null && insert)
                    {
                        next = new PropertyObject(PropertyValueTypes.PropValType_Container, false);
                        node.SetField((string)step, next);
                    }
                }
                else
                {
                    var index = (int)step;
                    if (node.mIsArray && index < node.mElements.Count)
                    {
                        next = node.mElements[index];
                    }
                    else if (insert)
                    {
                        next = new PropertyObject(PropertyValueTypes.PropValType_Container, false);
                        node.SetElement(index, next);
                    }
                }
                if (next == null)
                {
                    return null;
                }
                node = next;
            }
            return node;
        }

        private static List<object> ParseLookup(string lookupString)
        {
            var path = new List<object>();
            var position = 0;
            var text = lookupString ?? "";
            while (position < text.Length)
            {
                if (text[position] == '.')
                {
                    ++position;
                }
                else if (text[position] == '[')
                {
                    var end = text.IndexOf(']', position);
                    int index;
                    if (end < 0 || !int.TryParse(text.Substring(position + 1, end - position - 1), NumberStyles.None, CultureInfo.InvariantCulture, out index))
                    {
                        throw new FormatException("Invalid lookup string '" + lookupString + "'.");
                    }
                    path.Add(index);
                    position = end + 1;
                }
                else
                {
                    var end = text.IndexOfAny(new[] { '.', '[' }, position);
                    if (end < 0)
                    {
                        end = text.Length;
                    }
                    path.Add(text.Substring(position, end - position).Trim());
                    position = end;
                }
            }
            return path;
        }

        private static Exception UnknownProperty(string lookupString)
        {
            return new ArgumentException("Unknown variable or property name '" + lookupString + "'.");
        }

        #endregion

        #region Text format

        internal string ToText()
        {
            var builder = new StringBuilder();
            Write(builder, "");
            return builder.ToString();
        }

        private void Write(StringBuilder builder, string prefix)
        {
            if (mIsArray)
            {
                if (mElements.Count == 0)
                {
                    builder.AppendLine(prefix + " = []");
                }
                for (var i = 0; i < mElements.Count; ++i)
                {
                    mElements[i].Write(builder, prefix + "[" + i + "]");
                }
            }
            else if (mType == PropertyValueTypes.PropValType_Container)
            {
                if (mNames.Count == 0 && prefix.Length > 0)
                {
                    builder.AppendLine(prefix + " = {}");
                }
                foreach (var name in mNames)
                {
                    mFields[name].Write(builder, prefix.Length == 0 ? name : prefix + "." + name);
                }
            }
            else if (mType == PropertyValueTypes.PropValType_String)
            {
                builder.AppendLine(prefix + " = \"" + mString.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\"");
            }
            else if (mType == PropertyValueTypes.PropValType_Number)
            {
                builder.AppendLine(prefix + " = " + mNumber.ToString("R", CultureInfo.InvariantCulture));
            }
            else
            {
                builder.AppendLine(prefix + " = " + (mBoolean ? "True" : "False"));
            }
        }

        internal static PropertyObject FromText(string text)
        {
            var root = new PropertyObject(PropertyValueTypes.PropValType_Container, false);
            var lineNumber = 0;
            foreach (var rawLine in text.Split('\n'))
            {
                ++lineNumber;
                var line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";", StringComparison.Ordinal))
                {
                    continue;
                }
                var equals = line.IndexOf('=');
                if (equals < 0)
                {
                    throw new FormatException("Line " + lineNumber + ": expected 'name = value'.");
                }
                var lookup = line.Substring(0, equals).Trim();
                var value = line.Substring(equals + 1).Trim();
                try
                {
                    root.SetFromText(lookup, value);
                }
                catch (Exception exception)
                {
                    throw new FormatException("Line " + lineNumber + ": " + exception.Message);
                }
            }
            return root;
        }

        private void SetFromText(string lookup, string value)
        {
            const int insert = (int)PropertyOptions.PropOption_InsertIfMissing;
            if (value == "{}")
            {
                GetPropertyObject(lookup, insert);
            }
            else if (value == "[]")
            {
                GetPropertyObject(lookup, insert).mIsArray = true;
            }
            else if (value == "True" || value == "False")
            {
                SetValBoolean(lookup, insert, value == "True");
            }
            else if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
            {
                SetValString(lookup, insert, Unescape(value.Substring(1, value.Length - 2)));
            }
            else
            {
                double number;
                if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    throw new FormatException("invalid value '" + value + "'.");
                }
                SetValNumber(lookup, insert, number);
            }
        }

        private static string Unescape(string text)
        {
            var builder = new StringBuilder();
            for (var i = 0; i < text.Length; ++i)
            {
                var c = text[i];
                if (c == '"')
                {
                    throw new FormatException("unescaped quote in string.");
                }
                if (c == '\\' && i + 1 < text.Length)
                {
                    c = text[++i];
                    c = c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c;
                }
                builder.Append(c);
            }
            return builder.ToString();
        }

        #endregion
    }

    public class TypeUsageList
    {
        public void AddUsedTypes(PropertyObject obj)
        {
            // The stand-in station has no custom data types to record.
        }
    }

    public class PropertyObjectFile
    {
        private PropertyObject mData = new PropertyObject(PropertyValueTypes.PropValType_Container, false);
        private readonly TypeUsageList mTypeUsageList = new TypeUsageList();

        public string Path { get; set; }

        public PropertyObject Data
        {
            get { return mData; }
        }

        public TypeUsageList TypeUsageList
        {
            get { return mTypeUsageList; }
        }

        /// <summary>
        /// The handlerType argument is not read and the result is always true; this stub keeps no
        /// data types, so there are no type conflicts to prompt about or resolve as TestStand does.
        /// </summary>
        public bool ReadFile(TypeConflictHandlerTypes handlerType)
        {
            mData = PropertyObject.FromText(File.ReadAllText(Path));
            return true;
        }

        /// <summary>
        /// The format argument is not read: the file gets this stub's "lookup = value" lines rather
        /// than the INI layout TestStand writes for WriteFileFormat_Ini.
        /// </summary>
        public void WriteFile(WriteFileFormat format)
        {
            var directory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path));
            Directory.CreateDirectory(directory);
            File.WriteAllText(Path, mData.ToText());
        }
    }
}
