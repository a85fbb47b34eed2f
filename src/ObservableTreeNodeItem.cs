/*
 * What a tree node asks of the item it holds: whether the item may hold a given item further down
 * (to find the way to it), and news of its children being created, deleted, renamed or changed (to
 * keep the node's children up to date).
 */
namespace mileto
{
    public enum ChildChangeEvent { Renamed, Deleted, Created, Changed }

    /// <summary>
    /// NewItem is only given for Renamed, where ChangedItem is the old item and NewItem the new one.
    /// </summary>
    public delegate void ChildChangedDelegate(ChildChangeEvent ChangeEvent, object ChangedItem, object NewItem);

    public interface INotifyObservableTreeNodeChildChanged
    {
        event ChildChangedDelegate OnChildChanged;
    }

    public interface ISearchableTreeNodeItem
    {
        bool MayContainItem(object SubItem);
    }
}
