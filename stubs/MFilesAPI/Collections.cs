// Stand-in for the M-Files API's COM-style collections: 1-based Count and [i], Add(-1, x) appends, Remove(i), foreach works.
using System.Collections;
using System.Collections.Generic;

namespace MFilesAPI
{
    public class ComList<T> : ICollection<T>
    {
        private readonly List<T> items = new List<T>();

        public int Count => items.Count;
        public T this[int index] { get => items[index - 1]; set => items[index - 1] = value; }

        // index -1 appends; otherwise the new item takes the 1-based position index
        public void Add(int index, T item)
        {
            if (index < 0 || index > items.Count) items.Add(item);
            else items.Insert(index == 0 ? 0 : index - 1, item);
        }

        public void Remove(int index) => items.RemoveAt(index - 1);

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
        void ICollection<T>.Add(T item) => items.Add(item);
        void ICollection<T>.Clear() => items.Clear();
        bool ICollection<T>.Contains(T item) => items.Contains(item);
        void ICollection<T>.CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        bool ICollection<T>.Remove(T item) => items.Remove(item);
        bool ICollection<T>.IsReadOnly => false;
    }

    public class Strings : ComList<string> { }
    public class IDs : ComList<int> { }
    public class Lookups : ComList<Lookup> { }
    public class LookupsClass : Lookups { }
    public class SearchConditions : ComList<SearchCondition> { }
    public class SearchConditionsClass : SearchConditions { }
    public class PropertyValues : ComList<PropertyValue>
    {
        /// <summary>
        /// A missing property gives null here, whereas in the M-Files API SearchForProperty throws
        /// and only SearchForPropertyEx returns null.
        /// </summary>
        public PropertyValue SearchForProperty(int propertyDef) => SearchForPropertyEx(propertyDef, true);

        public PropertyValue SearchForPropertyEx(int propertyDef, bool onlyInitialized)
        {
            foreach (PropertyValue pv in this)
                if (pv.PropertyDef == propertyDef) return pv;
            return null;
        }
    }
    public class AssociatedPropertyDefs : ComList<AssociatedPropertyDef> { }
    public class PropertyDefOrObjectTypes : ComList<PropertyDefOrObjectType> { }
    public class ExpressionExs : ComList<ExpressionEx> { }
    public class FolderDefs : ComList<FolderDef> { }
    public class Views : ComList<View> { }
    public class ObjTypes : ComList<ObjType> { }
    public class ObjectClasses : ComList<ObjectClass> { }
    public class ObjectClassesAdmin : ComList<ObjectClassAdmin> { }
    public class ObjectVersions : ComList<ObjectVersion> { }
    public class ObjectSearchResults : ObjectVersions { }
    public class ObjectFiles : ComList<ObjectFile> { }
    public class ValueListItems : ComList<ValueListItem> { }
    public class ValueListItemSearchResults : ValueListItems { }
    public class FolderNameListing : ComList<TypedValue> { }
    public class UserGroups : ComList<UserGroup> { }
    public class UserOrUserGroupIDs : ComList<UserOrUserGroupID> { }
    public class States : ComList<State> { }
    public class StateTransitions : ComList<StateTransition> { }
}
