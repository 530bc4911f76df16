// Stand-in for the mapper's nullable value types (outside code): a value or null.
using System;

namespace Ojb.Net.Facade.NullableTypes
{
    /// <summary>
    /// Base of the nullable types; converts to the plain types, so a DataRow column of the
    /// plain type takes one.
    /// </summary>
    [Serializable]
    public abstract class NullableBase : IConvertible
    {
        /// <summary>The plain value, boxed.</summary>
        public abstract object BoxedValue { get; }

        public override string ToString() { return BoxedValue.ToString(); }

        public TypeCode GetTypeCode() { return Type.GetTypeCode(BoxedValue.GetType()); }
        public bool ToBoolean(IFormatProvider provider) { return Convert.ToBoolean(BoxedValue, provider); }
        public byte ToByte(IFormatProvider provider) { return Convert.ToByte(BoxedValue, provider); }
        public char ToChar(IFormatProvider provider) { return Convert.ToChar(BoxedValue, provider); }
        public DateTime ToDateTime(IFormatProvider provider) { return Convert.ToDateTime(BoxedValue, provider); }
        public decimal ToDecimal(IFormatProvider provider) { return Convert.ToDecimal(BoxedValue, provider); }
        public double ToDouble(IFormatProvider provider) { return Convert.ToDouble(BoxedValue, provider); }
        public short ToInt16(IFormatProvider provider) { return Convert.ToInt16(BoxedValue, provider); }
        public int ToInt32(IFormatProvider provider) { return Convert.ToInt32(BoxedValue, provider); }
        public long ToInt64(IFormatProvider provider) { return Convert.ToInt64(BoxedValue, provider); }
        public sbyte ToSByte(IFormatProvider provider) { return Convert.ToSByte(BoxedValue, provider); }
        public float ToSingle(IFormatProvider provider) { return Convert.ToSingle(BoxedValue, provider); }
        public string ToString(IFormatProvider provider) { return Convert.ToString(BoxedValue, provider); }
        public object ToType(Type conversionType, IFormatProvider provider) { return Convert.ChangeType(BoxedValue, conversionType, provider); }
        public ushort ToUInt16(IFormatProvider provider) { return Convert.ToUInt16(BoxedValue, provider); }
        public uint ToUInt32(IFormatProvider provider) { return Convert.ToUInt32(BoxedValue, provider); }
        public ulong ToUInt64(IFormatProvider provider) { return Convert.ToUInt64(BoxedValue, provider); }
    }

    /// <summary>A value of T, or null where the nullable itself is null.</summary>
    [Serializable]
    public abstract class NullableValue<T> : NullableBase
    {
        private readonly T value;

        protected NullableValue(T value) { this.value = value; }

        public T Value { get { return value; } }

        public override object BoxedValue { get { return value; } }
    }

    [Serializable]
    public class NullableDateTime : NullableValue<DateTime>
    {
        public NullableDateTime(DateTime value) : base(value) { }

        public static implicit operator NullableDateTime(DateTime value) { return new NullableDateTime(value); }
    }

    [Serializable]
    public class NullableInt32 : NullableValue<int>
    {
        public NullableInt32(int value) : base(value) { }

        public static implicit operator NullableInt32(int value) { return new NullableInt32(value); }
    }

    [Serializable]
    public class NullableInt64 : NullableValue<long>
    {
        public NullableInt64(long value) : base(value) { }

        public static implicit operator NullableInt64(long value) { return new NullableInt64(value); }
    }
}
