using EMC.Api.Lib.Models;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace EMC.Api.Lib.Interfaces
{
    /// <summary>
    /// Интерфейс одиночного Чтения
    /// </summary>
    public interface IReader
    {
        /// <summary>
        /// Получение всех записей с заголовков заголовка
        /// </summary>
        /// <param name="headerId">GUID</param>
        /// <returns>Коллекция записей</returns>
        Task<List<EMCElement>> GetRecordsByHeaderId(string headerId);

        /// <summary>
        /// Построить древо записей
        /// </summary>
        /// <param name="patientId">Long идентификатор пациента</param>
        /// <param name="timestamp">Дата и время сверки</param>
        /// <returns></returns>
        Task<List<EMCElement>> GetPatientMask(ulong patientId, System.DateTime? timestamp);

        /// <summary>
        /// Проверить наличие сущностей в пациенте
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="entities"></param>
        /// <returns><Сущность, Наличие></returns>
        Task<Dictionary<string, bool>> CheckEntities(ulong patientId, string[] entities);
    }
}
