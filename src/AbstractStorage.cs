/*
 * Saves and restores the public instance fields of a subclass to and from a binary file using
 * reflection. The constructor caches the field list. Saving walks that list through
 * BuildDictionaryViaReflection, which maps each field's declared type to a DataTypeId and encodes
 * the value. ConvertDataStorageObjectToBytes then lays the results out as a count followed by
 * length-prefixed name and value pairs. Loading reverses this: the byte-array Load reads each
 * pair, matches the name against the cached fields and decodes the value with GetValueFromBytes.
 * Lists, arrays and nested AbstractStorage subclasses recurse through the same encoders, so a
 * whole object graph becomes one byte array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public abstract class AbstractStorage
{
    /// <summary>
    /// A tag used only in memory to choose an encoding; it is never written to the byte stream, so
    /// the reader recovers it from the declared field type through GetTypeForType.
    /// </summary>
    private enum DataTypeId
    {
        Boolean,
        Byte,
        SByte,
        Char,
        Decimal,
        Double,
        Single,
        Int32,
        UInt32,
        Int64,
        UInt64,
        Int16,
        UInt16,
        String,
        DataStorageObject,
        GeneralObject,
        Array,
        List,
        Enumeration,
        DateTime,
    };

    /// <summary>
    /// Cached from the runtime type, so it holds the derived class's public instance fields as well
    /// as bundleVersion and language; saving and loading both read this same list.
    /// </summary>
    FieldInfo[] fields;

    public string bundleVersion;
    public string language;

    //collect the public instance fields
    public AbstractStorage()
    {
        this.fields = this.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
        // Values set here act as defaults: Load only overwrites fields that appear in the saved
        // data, so anything missing from a file keeps these values.
        this.bundleVersion = "1";
        this.language = Strings.currentLanguage;
    }

    /// <summary>
    /// Encodes each non-null field into a map from field name to bytes. Null fields are left out
    /// entirely, so after loading they keep whatever the constructor or field initializer gave
    /// them. A field whose type has no encoder gets null bytes and is logged and skipped rather
    /// than stopping the save.
    /// </summary>
    protected Dictionary<string, byte[]> BuildDictionaryViaReflection()
    {
        var instanceDictionary = new Dictionary<string, byte[]>();

        foreach (var info in this.fields)
        {
            var value = info.GetValue(this);

            if (value != null)
            {
                var dataTypeId = this.GetTypeForField(info);
                var valueBytes = this.GetBytesForDataType(dataTypeId, value);

                if (valueBytes == null)
                {
                    Debug.Log(info.Name + ": valueBytes is null, some data doesn't exist!");
                    continue;
                }

                instanceDictionary.Add(info.Name, valueBytes);
            }
        }

        return (instanceDictionary);
    }

    //instance method for retrieving object value data from a byte stream
    protected void Load(byte[] bytes, ref int startIndex)
    {
        // Reads the block written by ConvertDataStorageObjectToBytes from startIndex onward and
        // leaves startIndex just past it, which lets a nested object be read from the middle of
        // its parent's bytes. Layout: int32 field count, then for each field an int32 name length,
        // the UTF-8 name, an int32 value length and the value bytes.
        var dataLength = BitConverter.ToInt32(bytes, startIndex);
        startIndex += sizeof(int);

        for (int i = 0; i < dataLength; ++i)
        {
            //get variable name from the byte stream
            int fieldNameLength = BitConverter.ToInt32(bytes, startIndex);
            startIndex += sizeof(int);
            String fieldName = Encoding.UTF8.GetString(bytes, startIndex, fieldNameLength);
            startIndex += fieldNameLength;

            //get the value bytes
            int fieldValueLength = BitConverter.ToInt32(bytes, startIndex);
            startIndex += sizeof(int);
            // The value is copied into its own array, so the decoder below indexes from zero, and
            // the outer cursor advances by the full stored length however many bytes the decoder
            // consumes.
            var valueBytes = new byte[fieldValueLength];
            Array.Copy(bytes, startIndex, valueBytes, 0, fieldValueLength);
            startIndex += valueBytes.Length;

            //find out which field name we are reading into
            FieldInfo loadedFieldInfo = null;

            // Matching is by name, so field order in the data need not match the class. A stored
            // name with no matching field is logged and its bytes are skipped thanks to the length
            // prefix already consumed.
            foreach (var field in this.fields)
            {
                if (field.Name == fieldName)
                {
                    loadedFieldInfo = field;
                    break;
                }
            }

            if (loadedFieldInfo == null)
            {
                Debug.Log("WARNING: Failed to find field name = " + fieldName);
            }
            else
            {
                // Zero because valueBytes starts at this field's value; its full length doubles as
                // the byte count that string decoding needs.
                int tempStartIndex = 0;
                DataTypeId dataTypeId = this.GetTypeForField(loadedFieldInfo);
                loadedFieldInfo.SetValue(this, GetValueFromBytes(valueBytes, dataTypeId, loadedFieldInfo.FieldType, ref tempStartIndex, valueBytes.Length));
            }
        }
    }

    /// <summary>
    /// Decodes one value of the given tag starting at startIndex and advances startIndex past it.
    /// fieldType supplies what the tag lacks: the class to instantiate for nested storage and the
    /// element type for lists and arrays. count is used only by strings, whose length is not stored
    /// inside the value itself. Tags with no case fall through to return null.
    /// </summary>
    private object GetValueFromBytes(byte[] valueBytes, DataTypeId dataTypeId, Type fieldType, ref int startIndex, int count)
    {
        switch (dataTypeId)
        {
            case DataTypeId.Boolean:
                var boolVal = BitConverter.ToBoolean(valueBytes, startIndex);
                startIndex += sizeof(bool);
                return (boolVal);
            case DataTypeId.Byte:
                // Byte and SByte are written as two-byte shorts; the value is the low byte (on
                // little-endian platforms) and both bytes are consumed.
                var byteVal = valueBytes[startIndex];
                startIndex += sizeof(short);
                return (byteVal);
            case DataTypeId.SByte:    //same as reading a byte
                var sbyteVal = (sbyte)valueBytes[startIndex];
                startIndex += sizeof(short);
                return (sbyteVal);
            case DataTypeId.Char:
                // Char is written as two UTF-16 bytes and read back from both.
                var charVal = BitConverter.ToChar(valueBytes, startIndex);
                startIndex += sizeof(char);
                return (charVal);
            case DataTypeId.Double:
                var doubleVal = BitConverter.ToDouble(valueBytes, startIndex);
                startIndex += sizeof(double);
                return (doubleVal);
            case DataTypeId.Single:
                var floatVal = BitConverter.ToSingle(valueBytes, startIndex);
                startIndex += sizeof(float);
                return (floatVal);
            case DataTypeId.Int32:
                var intVal = BitConverter.ToInt32(valueBytes, startIndex);
                startIndex += sizeof(int);
                return (intVal);
            case DataTypeId.UInt32:
                var uintVal = BitConverter.ToUInt32(valueBytes, startIndex);
                startIndex += sizeof(uint);
                return (uintVal);
            case DataTypeId.Int64:
                var longVal = BitConverter.ToInt64(valueBytes, startIndex);
                startIndex += sizeof(long);
                return (longVal);
            case DataTypeId.UInt64:
                var ulongVal = BitConverter.ToUInt64(valueBytes, startIndex);
                startIndex += sizeof(ulong);
                return (ulongVal);
            case DataTypeId.Int16:
                var shortVal = BitConverter.ToInt16(valueBytes, startIndex);
                startIndex += sizeof(short);
                return (shortVal);
            case DataTypeId.UInt16:
                var ushortVal = BitConverter.ToUInt16(valueBytes, startIndex);
                startIndex += sizeof(ushort);
                return (ushortVal);
            case DataTypeId.String:
                // count comes from the enclosing length prefix: the whole field value at top
                // level, or the element length inside a list or array.
                var stringVal = Encoding.UTF8.GetString(valueBytes, startIndex, count);
                startIndex += count;
                return (stringVal);
            case DataTypeId.DataStorageObject:
                // Activator.CreateInstance needs a public parameterless constructor on fieldType;
                // the nested Load reads its own field count and moves startIndex past the embedded
                // block.
                var dsoVal = Activator.CreateInstance(fieldType);
                ((AbstractStorage)dsoVal).Load(valueBytes, ref startIndex);
                return (dsoVal);
            case DataTypeId.Enumeration:
                // Mirrors the writer, which stores the enum as a four-byte int.
                var enumVal = BitConverter.ToInt32(valueBytes, startIndex);
                startIndex += sizeof(int);
                return (enumVal);
            case DataTypeId.DateTime:
                var dtVal = DateTime.FromBinary(BitConverter.ToInt64(valueBytes, startIndex));
                startIndex += sizeof(long);
                return (dtVal);
            case DataTypeId.List:
                // Layout is an int32 element count, then for each element an int32 length and its
                // bytes. Example: a List<int> holding 5 and 7 is 4 + (4+4) + (4+4) = 20 bytes. The
                // element tag here comes from the declared generic argument.
                var numElem = BitConverter.ToInt32(valueBytes, startIndex);
                var convertedList = (IList)typeof(List<>).MakeGenericType(new[] { fieldType.GetGenericArguments()[0] })
                                          .GetConstructor(Type.EmptyTypes)
                                          .Invoke(null);
                startIndex += sizeof(int);

                for (int i = 0; i < numElem; ++i)
                {
                    // The element length is passed on as count, which string elements need;
                    // fixed-size elements advance by their own size instead.
                    var elemBytes = BitConverter.ToInt32(valueBytes, startIndex);
                    startIndex += sizeof(int);

                    var obj = GetValueFromBytes(valueBytes, GetTypeForType(fieldType.GetGenericArguments()[0]), fieldType.GetGenericArguments()[0], ref startIndex, elemBytes);
                    convertedList.Add(obj);
                }

                return (convertedList);
            case DataTypeId.Array:
                // Same layout as a list; the array is allocated at the stored count before its
                // elements are decoded into each slot.
                var numArrayElem = BitConverter.ToInt32(valueBytes, startIndex);
                var convertedArray = Array.CreateInstance(fieldType.GetElementType(), numArrayElem);
                startIndex += sizeof(int);

                for (int i = 0; i < numArrayElem; ++i)
                {
                    var elemBytes = BitConverter.ToInt32(valueBytes, startIndex);
                    startIndex += sizeof(int);
                    var obj = GetValueFromBytes(valueBytes, GetTypeForType(fieldType.GetElementType()), fieldType.GetElementType(), ref startIndex, elemBytes);
                    convertedArray.SetValue(obj, i);
                }

                return (convertedArray);
            case DataTypeId.Decimal:
                break;
            default:
                // Reached for GeneralObject, which is never written because GetBytesForDataType
                // has no case for it.
                Debug.Log("WARNING: Trying to load unknown general object! : " + dataTypeId.ToString());
                break;
        }

        return (null);
    }

    /// <summary>
    /// Encodes one value into bytes in the platform byte order used by BitConverter. Returns null
    /// for a tag with no case, which BuildDictionaryViaReflection treats as a field to skip. Lists
    /// and arrays call back into this method for each element.
    /// </summary>
    private byte[] GetBytesForDataType(DataTypeId dataTypeId, object valueData)
    {
        byte[] valueBytes = null;

        switch (dataTypeId)
        {
            case DataTypeId.Boolean:
                valueBytes = BitConverter.GetBytes((bool)valueData);
                break;
            case DataTypeId.Byte:
                valueBytes = (BitConverter.GetBytes((short)((byte)valueData)));    //there is not BitConvert.GetBytes(byte), but there is for short, which is twice the size, but it's okay - it all works out when returning from bytes
                break;
            case DataTypeId.SByte:
                valueBytes = (BitConverter.GetBytes((short)((sbyte)valueData)));    //there is no BitConvert.GetBytes(sbyte), but there is for short, which is twice the size, but it's okay - it all works out when returning from bytes
                break;
            case DataTypeId.Char:
                valueBytes = BitConverter.GetBytes((char)valueData);
                break;
            case DataTypeId.Double:
                valueBytes = BitConverter.GetBytes((double)valueData);
                break;
            case DataTypeId.Single:
                valueBytes = (BitConverter.GetBytes((float)valueData));
                break;
            case DataTypeId.Int32:
                valueBytes = BitConverter.GetBytes((int)valueData);
                break;
            case DataTypeId.UInt32:
                valueBytes = BitConverter.GetBytes((uint)valueData);
                break;
            case DataTypeId.Int64:
                valueBytes = BitConverter.GetBytes((long)valueData);
                break;
            case DataTypeId.UInt64:
                valueBytes = BitConverter.GetBytes((ulong)valueData);
                break;
            case DataTypeId.Int16:
                valueBytes = BitConverter.GetBytes((short)valueData);
                break;
            case DataTypeId.UInt16:
                valueBytes = BitConverter.GetBytes((ushort)valueData);
                break;
            case DataTypeId.String:
                // No length prefix is written for strings; the surrounding field or element length
                // is what tells the reader where the string ends.
                valueBytes = Encoding.UTF8.GetBytes((string)valueData);
                break;
            case DataTypeId.DateTime:
                valueBytes = BitConverter.GetBytes(((DateTime)valueData).Ticks);
                break;
            case DataTypeId.DataStorageObject:
                // The nested object embeds its own count-and-pairs block, which the reader decodes
                // by calling Load on a fresh instance.
                valueBytes = ConvertDataStorageObjectToBytes((AbstractStorage)valueData);
                break;
            case DataTypeId.Enumeration:
                valueBytes = BitConverter.GetBytes((int)valueData);
                break;
            case DataTypeId.List:
                // Each element is tagged by its runtime type. Example: a List<string> holding "ab"
                // and "c" becomes 4 + (4+2) + (4+1) = 15 bytes.
                var list = valueData as IList;
                List<byte> listBytes = new List<byte>();
                listBytes.AddRange(BitConverter.GetBytes(list.Count));

                for (int i = 0; i < list.Count; ++i)
                {
                    var elemType = this.GetTypeForType(list[i].GetType());
                    var elemBytes = this.GetBytesForDataType(elemType, list[i]);
                    listBytes.AddRange(BitConverter.GetBytes(elemBytes.Length));
                    listBytes.AddRange(elemBytes);
                }

                valueBytes = listBytes.ToArray();
                break;
            case DataTypeId.Array:

                // Copied into an object[], so arrays of value types are boxed element by element.
                var arrayObj = ((Array)valueData).Cast<object>().ToArray();
                List<byte> arrayBytes = new List<byte>();
                arrayBytes.AddRange(BitConverter.GetBytes(arrayObj.Length));

                for (int i = 0; i < arrayObj.Length; ++i)
                {
                    var elemType = this.GetTypeForType(arrayObj[i].GetType());
                    var elemBytes = this.GetBytesForDataType(elemType, arrayObj[i]);
                    arrayBytes.AddRange(BitConverter.GetBytes(elemBytes.Length));
                    arrayBytes.AddRange(elemBytes);
                }

                valueBytes = arrayBytes.ToArray();
                break;
        }

        return (valueBytes);
    }

    //converts the children byte[] of this storage object into a linear byte[], which can be saved to disk
    public static byte[] ConvertDataStorageObjectToBytes(AbstractStorage dataObject)
    {
        // Field order follows the dictionary's enumeration; Load matches by name, so the order
        // does not matter to the reader. Example: a field bundleVersion holding "1" takes 4 + 13 +
        // 4 + 1 = 22 bytes after the leading four-byte count.
        var instanceDictionary = dataObject.BuildDictionaryViaReflection();

        List<byte> linearBytes = new List<byte>();
        linearBytes.AddRange(BitConverter.GetBytes(instanceDictionary.Count));   //number of fields

        //let's get the writing of field-partitioned data going
        string[] fieldNameArray = new string[instanceDictionary.Count];
        // Names are copied into an array so the loop can index each key and look up its value
        // together.
        instanceDictionary.Keys.CopyTo(fieldNameArray, 0);

        for (int i = 0; i < instanceDictionary.Count; ++i)
        {
            var fieldNameBytes = Encoding.UTF8.GetBytes(fieldNameArray[i]);
            var valueBytes = instanceDictionary[fieldNameArray[i]];
            linearBytes.AddRange(BitConverter.GetBytes(fieldNameBytes.Length));
            linearBytes.AddRange(fieldNameBytes);
            linearBytes.AddRange(BitConverter.GetBytes(valueBytes.Length));
            linearBytes.AddRange(valueBytes);
        }

        return (linearBytes.ToArray());
    }

    //get the DataTypeId from a field
    private DataTypeId GetTypeForField(FieldInfo field)
    {
        return (this.GetTypeForType(field.FieldType));
    }

    /// <summary>
    /// Exact type checks come first. Enums, arrays and List&lt;&gt; are matched before the
    /// AbstractStorage test. Anything left over, including other generic collections, becomes
    /// GeneralObject, which has no encoder.
    /// </summary>
    private DataTypeId GetTypeForType(Type type)
    {
        if (type == typeof(bool))
        {
            return (DataTypeId.Boolean);
        }

        if (type == typeof(byte))
        {
            return (DataTypeId.Byte);
        }

        if (type == typeof(sbyte))
        {
            return (DataTypeId.SByte);
        }

        if (type == typeof(char))
        {
            return (DataTypeId.Char);
        }

        if (type == typeof(decimal))
        {
            return (DataTypeId.Decimal);
        }

        if (type == typeof(double))
        {
            return (DataTypeId.Double);
        }

        if (type == typeof(float))
        {
            return (DataTypeId.Single);
        }

        if (type == typeof(int))
        {
            return (DataTypeId.Int32);
        }

        if (type == typeof(uint))
        {
            return (DataTypeId.UInt32);
        }

        if (type == typeof(long))
        {
            return (DataTypeId.Int64);
        }

        if (type == typeof(ulong))
        {
            return (DataTypeId.UInt64);
        }

        if (type == typeof(short))
        {
            return (DataTypeId.Int16);
        }

        if (type == typeof(ushort))
        {
            return (DataTypeId.UInt16);
        }

        if (type == typeof(string))
        {
            return (DataTypeId.String);
        }

        if (type == typeof(DateTime))
        {
            return (DataTypeId.DateTime);
        }

        if (type.IsEnum)
        {
            return (DataTypeId.Enumeration);
        }

        if (type.IsArray)
        {
            return (DataTypeId.Array);
        }

        if (type.IsGenericType)
        {
            var gType = type.GetGenericTypeDefinition();
            // Only List<> itself is recognised here; other generic types continue to the checks
            // below.
            if (gType == typeof(List<>))
            {
                return (DataTypeId.List);
            }
        }

        // Any class derived from AbstractStorage, at whatever depth, is a nested record.
        if (typeof(AbstractStorage).IsAssignableFrom(type))
        {
            return (DataTypeId.DataStorageObject);
        }

        return (DataTypeId.GeneralObject);
    }


    //called before the state of this object is saved to disk
    public virtual void OnBeforeSave() { }

    public void Save(string filename)
    {
        // Runs before encoding so a subclass can update its fields before reflection captures
        // them.
        OnBeforeSave();

        // FileMode.Create truncates any existing file. The file holds an int32 byte count followed
        // by the encoded object, which is how both Load methods know how much to read.
        using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write))
        {
            using (BinaryWriter writer = new BinaryWriter(fs))
            {
                var bytes = ConvertDataStorageObjectToBytes(this);
                writer.Write(bytes.Length);
                writer.Write(bytes);
            }
        }
    }


    /// <summary>
    /// Does nothing if the file is missing, leaving current field values intact; otherwise it
    /// overwrites only the fields present in the file.
    /// </summary>
    public void Load(string filename)
    {
        if (File.Exists(filename))
        {
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    int numBytes = reader.ReadInt32();
                    var bytes = reader.ReadBytes(numBytes);

                    int startIndex = 0;
                    Load(bytes, ref startIndex);
                }
            }
        }

    }

    //static overloaded version that uses object's default constructor
    public static T Load<T>(string filename) where T : AbstractStorage, new()
    {
        // Returns null, the default for a reference type, when the file does not exist, so callers
        // need a null check.
        if (File.Exists(filename))
        {
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    int numBytes = reader.ReadInt32();
                    var bytes = reader.ReadBytes(numBytes);

                    int startIndex = 0;
                    // A fresh instance starts with its constructor defaults, which remain for any
                    // field the file lacks.
                    T dso = new T();
                    dso.Load(bytes, ref startIndex);
                    return (dso);
                }
            }
        }

        return (default(T));
    }
}
