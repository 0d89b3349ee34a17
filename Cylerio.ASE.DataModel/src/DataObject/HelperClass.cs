/*
 * Extension on an int id that scans a sequence in order and returns the first item whose Id
 * matches. When nothing matches it returns default(T), which is null for reference types.
 */
using System.Collections.Generic;
using Cylerio.ASE.DataModel.Interfaces;


namespace Cylerio.ASE.DataModel.DataObject
{
    public static class HelperClass
    {
        public static T GetItemById<T>(this int id, IEnumerable<T> itemList) where T : IId_Object
        {
            foreach (var item in itemList)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return default(T);
        }
    }
}
