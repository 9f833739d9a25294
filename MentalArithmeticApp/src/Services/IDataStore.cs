/*
 * Declares how stored arithmetic items are added, read back and saved as a whole list.
 */
using System.Collections.Generic;
using Bellanex.MentalArithmetic;
namespace MAApp.Services
{
    public interface IDataStore<T>
    {
        bool AddItemAsync(T item);
        IEnumerable<T> GetItemsAsync();
        void Save(List<ArithItem> list);
    }
}
