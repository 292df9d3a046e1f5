using System.Collections;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    /// <summary>
    /// Enumerable over the mapping's entries, so that a mapping can be written as a collection
    /// initializer ({ {"AVERage", "Average"}, ... }).
    /// </summary>
    public partial class EnumMappings : IEnumerable
    {
        public IEnumerator GetEnumerator()
        {
            return Map.GetEnumerator();
        }

        /// <summary>
        /// Builds the native enum list of the mapping's SCPI keywords, in the order they were added.
        /// </summary>
        public static unsafe EnumListSrun* CreateFromStringMapping(StringMapping map)
        {
            EnumListSrun* list = (EnumListSrun*)PInvoke.alloc((uint)sizeof(EnumListSrun));
            *list = new EnumListSrun();
            foreach (string key in map.Keys)
            {
                AnsiString keyword;
                Module1.AnsiStringFromString(&keyword, key);
                Module1.EnumListAppend(list, Module1.AnsiStringToPointer(&keyword));
                Module1.FreeAnsiString(&keyword);
            }
            return list;
        }
    }
}
