/*
 * Types for serializer tests. A provider yields items that pair a value with its storage type and
 * a comparer. TestObject holds one round trip's original, serialized text and deserialized result.
 */
using System;
using System.Collections.Generic;

public interface ITestProvider
{
    IEnumerable<TestItem> GetValues();
}

public enum SimpleEnum
{
    A,
    B,
    C,
    D,
    E
}

/// <summary>
/// Powers of two, so values combine: A | C is 5.
/// </summary>
[Flags]
public enum SimpleFlagsEnum
{
    A = 1,
    B = 2,
    C = 4,
    D = 8,
    E = 16
}

public enum TestEnum
{
    Null,
    Value1,
    Value2,
    Value3
}

public struct TestItem
{
    public object Item;
    public Type ItemStorageType;
    public Func<object, object, bool> Comparer;
}

public struct TestObject
{
    public Func<object, object, bool> EqualityComparer;
    public Type StorageType;
    public object Original;
    public string Serialized;
    public object Deserialized;
}

public struct Wrapper
{
    public IListType container;
}
