using UnityEngine;

/// <summary>
/// Implemented by a component beside an infinite scroll: OnUpdateItem fills the row object for
/// an item index, OnPostSetupItems runs once every row exists.
/// </summary>
public interface IVInfiniteScrollSetup
{
    void OnPostSetupItems();
    void OnUpdateItem(int itemCount, GameObject obj);
}
