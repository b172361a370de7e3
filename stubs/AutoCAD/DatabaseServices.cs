// Stand-in for AutoCAD's drawing database (Autodesk.AutoCAD.DatabaseServices), written from RegClass's
// calls: an in-memory named objects dictionary holding Xrecords, and result buffers that LispExtensions
// carries through acad.exe's exports (acad.c) as GCHandle pointers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    public enum DxfCode
    {
        Start = 0,
        ExtendedDataAsciiString = 1000
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; private set; }
        public object Value { get; private set; }
    }

    public class ResultBuffer : IEnumerable, IDisposable
    {
        private readonly List<TypedValue> values = new List<TypedValue>();
        private GCHandle handle;

        public ResultBuffer(params TypedValue[] values)
        {
            this.values.AddRange(values);
        }

        public IntPtr UnmanagedObject
        {
            get
            {
                if (!handle.IsAllocated)
                    handle = GCHandle.Alloc(this);
                return GCHandle.ToIntPtr(handle);
            }
        }

        public static ResultBuffer Create(IntPtr unmanagedPointer, bool autoDelete)
        {
            ResultBuffer buffer = (ResultBuffer)GCHandle.FromIntPtr(unmanagedPointer).Target;
            if (autoDelete)
                buffer.Dispose();
            return buffer;
        }

        public void Add(TypedValue value)
        {
            values.Add(value);
        }

        public TypedValue[] AsArray()
        {
            return values.ToArray();
        }

        public IEnumerator GetEnumerator()
        {
            return values.GetEnumerator();
        }

        public void Dispose()
        {
            if (handle.IsAllocated)
                handle.Free();
        }
    }

    public struct ObjectId
    {
        internal ObjectId(DBObject target)
        {
            Target = target;
        }

        internal DBObject Target { get; private set; }
    }

    public abstract class DBObject : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class DBDictionary : DBObject
    {
        private readonly Dictionary<string, ObjectId> entries = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public bool Contains(string entryName)
        {
            return entries.ContainsKey(entryName);
        }

        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            entries[searchKey] = new ObjectId(newValue);
            return entries[searchKey];
        }

        public ObjectId GetAt(string entryName)
        {
            return entries[entryName];
        }
    }

    public class Xrecord : DBObject
    {
        private TypedValue[] values;

        // The record keeps a copy of the values it is given.
        public ResultBuffer Data
        {
            get { return values == null ? null : new ResultBuffer(values); }
            set { values = value.AsArray(); }
        }
    }

    public class Database
    {
        public Database()
        {
            NamedObjectsDictionaryId = new ObjectId(new DBDictionary());
            TransactionManager = new TransactionManager();
        }

        public ObjectId NamedObjectsDictionaryId { get; private set; }
        public TransactionManager TransactionManager { get; private set; }
    }

    public class TransactionManager
    {
        public Transaction StartTransaction()
        {
            return new Transaction();
        }
    }

    public class Transaction : IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            return id.Target;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
        }

        public void Commit()
        {
        }

        public void Dispose()
        {
        }
    }
}
