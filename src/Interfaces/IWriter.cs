using EMC.Api.Lib.Models;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace EMC.Api.Lib.Interfaces
{
    /// <summary>
    /// Интерфейс однократной записи
    /// </summary>
    public interface IWriter
    {
        /// <summary>
        /// Добавить древо записей
        /// Коллекция корневых элементов. На момент написания ожидается одна запись с обязательно заполненными полями:
        /// Услуга Start, услуга End, DateOfServisAec
        /// </summary>
        /// <exception cref="Exception"></exception>
        /// <param name="items"></param>
        /// <returns></returns>
        Task AddRecordsTree(IEnumerable<EMCElement> items);

        /// <summary>
        /// Удалить записи
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="autor"></param>
        /// <returns></returns>
        Task CancelRecords(IEnumerable<string> ids, ulong autor);
    }
}
