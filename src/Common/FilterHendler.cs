/*
 * Converts a records-by-filter request into a core Filter that carries only the criteria the
 * request actually sets. The filter object is created lazily, the first time any criterion is
 * present. Header strings are parsed as GUIDs. Patients, departments and clinics are folded into
 * ulong ids through GetLongID. The patientMap out value lets callers turn a folded patient id back
 * into the requested patient object. A request with no criterion at all ends in an exception
 * instead of an empty filter.
 */
using EMC.CoreLib.Data;
using EMC.CoreLib.Models;

using System;
using System.Collections.Generic;

namespace EMC.Api.Lib.Common
{
    /// <summary>
    /// Обработчик фильтра
    /// </summary>
    public static class FilterHendler
    {
        /// <summary>
        /// Конвертация в Filter
        /// </summary>
        /// <param name="request"></param>
        /// <param name="patientMap"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static CoreLib.Models.Filter ToFilter(this Base.Models.Reading.Shared.ARecordsByFilterRequestBase request, out Dictionary<ulong, UMKBCoreAPI.Interfaces.ILibId> patientMap)
        {
            // The filter stays null until a criterion is found, and each block below creates it on
            // first need, so a null at the end means the request set nothing usable.
            CoreLib.Models.Filter filter = null;
            // This stays null unless the request lists at least one patient, so callers must check
            // it before looking ids up in it.
            patientMap = null;
            // A null header list and an empty one are treated alike: neither adds a header
            // criterion.
            if (request.Headers != null && request.Headers.Count > 0)
            {
                HashSet<EMCId> headersIds = new HashSet<EMCId>();
                foreach (var item in request.Headers)
                {
                    Guid newId;
                    // One malformed header stops the whole conversion with an exception naming
                    // that item, so no partial filter is returned and headers parsed before it are
                    // discarded.
                    if (!Guid.TryParse(item, out newId))
                    {
                        throw new Exception($"Не корректный идентификатор [{item}] заголовка!");
                    }

                    headersIds.Add(new EMCId(newId));
                }

                if (filter == null)
                {
                    filter = new CoreLib.Models.Filter();
                }
                filter.HeadersIds = headersIds;
            }

            if (request.Patients != null && request.Patients.Count > 0)
            {
                if (filter == null)
                {
                    filter = new CoreLib.Models.Filter();
                }

                filter.PatientIds = new HashSet<ulong>();
                patientMap = new Dictionary<ulong, UMKBCoreAPI.Interfaces.ILibId>();
                foreach (var item in request.Patients)
                {
                    // The Lib and Id pair is folded into the single ulong key that both PatientIds
                    // and patientMap use, so the two always share the same keys.
                    var patientLongId = UMKBCoreAPI.Common.Converters.GetLongID(item.Lib, item.Id);
                    filter.PatientIds.Add(patientLongId);
                    // When two requested patients fold to the same id, the first keeps the map
                    // entry, as the HashSet above quietly drops the duplicate.
                    patientMap.TryAdd(patientLongId, item);
                }
            }

            // The two date bounds are checked independently, so either one can be set without the
            // other.
            if (request.DateFrom != null)
            {
                if (filter == null)
                {
                    filter = new CoreLib.Models.Filter();
                }

                filter.From = request.DateFrom;
            }

            if (request.DateTo != null)
            {
                if (filter == null)
                {
                    filter = new CoreLib.Models.Filter();
                }

                filter.To = request.DateTo;
            }

            if (request.StartPoints != null && request.StartPoints.Count > 0)
            {
                if (filter == null)
                {
                    filter = new CoreLib.Models.Filter();
                }

                filter.StartIds = request.StartPoints;
            }

            if (request.EndPoints != null && request.EndPoints.Count > 0)
            {
                if (filter == null)
                {
                    filter = new CoreLib.Models.Filter();
                }

                filter.EndIds = request.EndPoints;
            }

            if (request.Departments != null && request.Departments.Count > 0)
            {
                if (filter == null)
                {
                    filter = new CoreLib.Models.Filter();
                }

                // Departments and clinics get the same folding as patients but no back-map, and
                // two entries that fold to the same id keep only one set element.
                filter.DepatmentsIds = new HashSet<ulong?>();
                foreach (var item in request.Departments)
                {
                    filter.DepatmentsIds.Add(UMKBCoreAPI.Common.Converters.GetLongID(item.Lib, item.Id));
                }
            }

            if (request.Clinics != null && request.Clinics.Count > 0)
            {
                if (filter == null)
                {
                    filter = new CoreLib.Models.Filter();
                }

                filter.ClinicIds = new HashSet<ulong?>();
                foreach (var item in request.Clinics)
                {
                    filter.ClinicIds.Add(UMKBCoreAPI.Common.Converters.GetLongID(item.Lib, item.Id));
                }
            }

            // Reached only when none of the eight criteria was supplied; for example, a request
            // with empty lists and both dates null lands here.
            if (filter == null) throw new ArgumentNullException("Фильтр пуст!");

            return filter;
        }
    }
}
