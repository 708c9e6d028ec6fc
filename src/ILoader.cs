using System.Collections.Generic;

/// <summary>
/// A data file loaded by IVDataManager that turns its rows into a dictionary by key.
/// </summary>
public interface ILoader<TKey, TValue>
{
    Dictionary<TKey, TValue> MakeDic();
}
