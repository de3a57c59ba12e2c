// Stand-in for the EMC.CoreLib package (the maker's core store, served by no registry) and for its
// Tarantool and MongoDB servers: the reader and writer keep the records in memory, one store per
// pair of connection strings.
using EMC.CoreLib.Data;
using EMC.CoreLib.Data.Enums;
using EMC.CoreLib.Models;
using EMC.CoreLib.Services.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EMC.CoreLib.Services.Interfaces
{
    public interface IEMCReader
    {
        Task<List<EMCRecord>> GetRecordsByHeaderId(EMCId headerId, bool onlyActual);

        Task<List<EMCRecord>> GetPatientMask(ulong patientId, DateTime timestamp, bool withCancelled, bool withReplaced);

        Task<List<(EMCId, bool)>> CheckPatientsEntities(ulong patientId, IEnumerable<EMCId> ids, EMCDataStatus? status);

        Task<List<EMCRecord>> GetRecordsByFilterExtended(Filter filter, bool tryGetAll);
    }

    public interface IEMCWriter
    {
        Task AddRecordsTree(IEnumerable<EMCRecord> records);

        Task CancelRecords(IEnumerable<EMCId> ids, ulong author);

        Task ReplaceRecordsByHeaderIds(IEnumerable<EMCRecord> records, EMCId headerId, ulong author, EMCDataStatus? status);
    }
}

namespace EMC.CoreLib.Services
{
    public static class EMCFactory
    {
        private static readonly ConcurrentDictionary<(string, string), EMCStore> stores = new ConcurrentDictionary<(string, string), EMCStore>();

        /// <summary>
        /// The reader and writer over the store of these connection strings, and the store itself.
        /// Metrics and logging are not used by the in-memory store.
        /// </summary>
        public static (IEMCReader, IEMCWriter, EMCStore) Create(string tarantoolCnnStr, string mongoDbCnnStr, bool useMetrics = false, ILoggerFactory loggerFactory = null)
        {
            var store = stores.GetOrAdd((tarantoolCnnStr, mongoDbCnnStr), _ => new EMCStore());
            return (store, store, store);
        }
    }

    /// <summary>
    /// Records in insertion order. A record is actual while its CancellationTime is later than now.
    /// </summary>
    public class EMCStore : IEMCReader, IEMCWriter
    {
        private readonly List<EMCRecord> records = new List<EMCRecord>();

        private static bool IsActual(EMCRecord record) => record.CancellationTime > DateTime.UtcNow;

        private Task<List<EMCRecord>> Select(Func<EMCRecord, bool> predicate)
        {
            lock (this.records)
                return Task.FromResult(this.records.Where(predicate).ToList());
        }

        public Task<List<EMCRecord>> GetRecordsByHeaderId(EMCId headerId, bool onlyActual) =>
            this.Select(r => r.HeaderId == headerId && (!onlyActual || IsActual(r)));

        /// <summary>
        /// The records of the patient at that moment. The two flags are kept for the caller's
        /// signature; the store answers as for false, false, the only form EMC.Api.Lib calls.
        /// </summary>
        public Task<List<EMCRecord>> GetPatientMask(ulong patientId, DateTime timestamp, bool withCancelled, bool withReplaced) =>
            this.Select(r => r.PatientId == patientId && r.CreationTime <= timestamp && timestamp < r.CancellationTime);

        public async Task<List<(EMCId, bool)>> CheckPatientsEntities(ulong patientId, IEnumerable<EMCId> ids, EMCDataStatus? status)
        {
            var owned = await this.Select(r => r.PatientId == patientId && IsActual(r) && (status == null || r.Status == status));
            return ids.Select(id => (id, owned.Any(r => r.Id == id || r.EndId == id))).ToList();
        }

        public Task<List<EMCRecord>> GetRecordsByFilterExtended(Filter filter, bool tryGetAll) =>
            this.Select(r => (tryGetAll || IsActual(r))
                && (filter.HeadersIds == null || filter.HeadersIds.Contains(r.HeaderId))
                && (filter.PatientIds == null || filter.PatientIds.Contains(r.PatientId))
                && (filter.From == null || filter.From <= r.CreationTime)
                && (filter.To == null || r.CreationTime <= filter.To)
                && (filter.StartIds == null || (r.StartId.HasValue && filter.StartIds.Contains(r.StartId.Value.Value)))
                && (filter.EndIds == null || filter.EndIds.Contains(r.EndId.Value))
                && (filter.DepatmentsIds == null || filter.DepatmentsIds.Contains(r.DepartmentId))
                && (filter.ClinicIds == null || filter.ClinicIds.Contains(r.ClinicId)));

        public Task AddRecordsTree(IEnumerable<EMCRecord> records)
        {
            var added = records.ToList();
            lock (this.records)
            {
                this.CheckNew(added);
                this.records.AddRange(added);
            }
            return Task.CompletedTask;
        }

        public Task CancelRecords(IEnumerable<EMCId> ids, ulong author)
        {
            lock (this.records)
            {
                var cancelled = ids.Select(id => this.records.FirstOrDefault(r => r.Id == id) ?? throw new KeyNotFoundException($"Запись [{id.Value}] не найдена!")).ToList();
                var now = DateTime.UtcNow;
                cancelled.ForEach(r => r.CancellationTime = now);
            }
            return Task.CompletedTask;
        }

        public Task ReplaceRecordsByHeaderIds(IEnumerable<EMCRecord> records, EMCId headerId, ulong author, EMCDataStatus? status)
        {
            lock (this.records)
            {
                var replaced = this.records.Where(r => r.HeaderId == headerId && IsActual(r)).ToList();
                if (replaced.Count == 0)
                    throw new InvalidOperationException($"Нет актуальных записей заголовка [{headerId.Value}] для замены!");
                var added = records.ToList();
                this.CheckNew(added);
                var now = DateTime.UtcNow;
                foreach (var record in replaced)
                {
                    record.CancellationTime = now;
                    record.Status = status ?? record.Status;
                }
                this.records.AddRange(added);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Refuses a batch that holds an id already stored, or one id twice.
        /// </summary>
        private void CheckNew(List<EMCRecord> added)
        {
            var ids = new HashSet<EMCId>(this.records.Select(r => r.Id));
            foreach (var record in added)
            {
                if (!ids.Add(record.Id))
                    throw new InvalidOperationException($"Запись [{record.Id.Value}] уже есть!");
            }
        }
    }
}
