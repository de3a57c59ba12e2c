/*
 * Adapts IEMCReader queries to API requests and responses. Each method turns request identifiers
 * into core types, awaits the core reader, maps each core record through Converter, and wraps the
 * result in a response object. Any exception thrown inside a try block becomes an
 * InternalServerError response that carries the exception message. The two batch methods reject a
 * null request or a missing field with BadRequest before any query runs. They then build a core
 * filter through FilterHendler and group the returned elements by header or by patient.
 */
using EMC.Api.Base.Interfaces;
using EMC.Api.Base.Models;
using EMC.Api.Base.Models.Reading.Requests;
using EMC.Api.Base.Models.Reading.Responses;
using EMC.Api.Base.Models.Reading.Shared;
using EMC.Api.Lib.Common;
using EMC.Api.Lib.Models;
using EMC.Api.Lib.Utils;
using EMC.CoreLib.Data;
using EMC.CoreLib.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using UMKBCoreAPI.Interfaces;

namespace EMC.Api.Lib.Services
{
    public class Reader : IReader
    {
        private readonly IEMCReader _reader;

        public Reader(IEMCReader reader)
        {
            this._reader = reader;
        }

        public async Task<Base.Models.ResponseBase> GetRecordsByHeaderId(ByHeaderRequest req)
        {
            try
            {
                // The header id is converted to a core id and passed with true as the second
                // argument. An empty core result becomes an empty array inside an Ok response, not
                // an error.
                return EMCItemContainer.Ok((await this._reader.GetRecordsByHeaderId(CoreLib.Utils.Converter.Convert(req.Id), true)).Select(i => Converter.Convert(i)).ToArray());
            }
            catch (Exception ex)
            {
                return Base.Models.ResponseBase.WithStatus<Base.Models.ResponseBase>(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        public async Task<Base.Models.ResponseBase> GetPatientMask(PatientsMaskRequest req)
        {
            try
            {
                // If no timestamp is given, the mask is taken at the current UTC time. The value
                // is written back into the request object, so the caller sees Timestamp set
                // afterwards.
                if (!req.Timestamp.HasValue)
                {
                    req.Timestamp = DateTime.UtcNow;
                }
                return EMCItemContainer.Ok((await this._reader.GetPatientMask(req.PatientId, req.Timestamp.Value, false, false)).Select(i => Converter.Convert(i)).ToArray());
            }
            catch (Exception ex)
            {
                return Base.Models.ResponseBase.WithStatus<Base.Models.ResponseBase>(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        public async Task<Base.Models.ResponseBase> CheckEntities(PatientsEntitiesCheckRequest req)
        {
            try
            {
                List<EMCId> intersectIds = new List<EMCId>();
                // Each id is tried first as an unsigned integer and then as a Guid. An id that
                // fits neither is skipped without an error. For example, "12" becomes a
                // one-element numeric EMCId and "abc" is dropped.
                foreach (string entitiesId in req.EntitiesIds)
                {
                    ulong u64;
                    Guid guid;
                    if (ulong.TryParse(entitiesId, out u64))
                        intersectIds.Add(new EMCId(new ulong[] { u64 }));
                    else if (Guid.TryParse(entitiesId, out guid))
                        intersectIds.Add(new EMCId(guid));
                }
                // The null status passes no status to the check.
                List<(EMCId, bool)> checkedIds = await this._reader.CheckPatientsEntities(req.PatientId, intersectIds, null);
                Dictionary<string, bool> entities = new Dictionary<string, bool>();
                foreach ((EMCId, bool) tuple in checkedIds)
                {
                    // TryAdd keeps the first result when two checked ids share the same string
                    // Value, instead of throwing on the duplicate key.
                    entities.TryAdd(tuple.Item1.Value, tuple.Item2);
                }
                return PatientsEntitiesCheckResponse.Ok(entities);
            }
            catch (Exception ex)
            {
                return Base.Models.ResponseBase.WithStatus<Base.Models.ResponseBase>(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        public async Task<RecordsByHeadersResponse> GetRecordsByHeaders(
            RecordsByHeadersRequest request)
        {
            // Both checks return BadRequest before any filter is built, so a null request never
            // reaches FilterHendler.
            if (request == null)
                return Base.Models.ResponseBase.WithStatus<RecordsByHeadersResponse>(HttpStatusCode.BadRequest, "Не корректный запрос!");
            if (request.Headers == null)
                return Base.Models.ResponseBase.WithStatus<RecordsByHeadersResponse>(HttpStatusCode.BadRequest, "Не корректный запрос! Не заполнен параметр \"Headers\"!");
            try
            {
                Dictionary<ulong, ILibId> patientMap;
                // FilterHendler turns the headers request into a core filter. TryGetAll is passed
                // through unchanged to the extended query.
                CoreLib.Models.Filter filter = Common.FilterHendler.ToFilter(request, out patientMap);
                List<EMCElement> elements = new List<EMCElement>((await this._reader.GetRecordsByFilterExtended(filter, request.TryGetAll)).Select(record => Converter.Convert(record)));
                // Every requested header gets an empty list up front, so a header with no matching
                // records still appears in the response. A header repeated in the request makes
                // ToDictionary throw, and the catch turns that into InternalServerError.
                Dictionary<string, List<EMCElement>> recordsByHeader = request.Headers.ToDictionary(k => k, v => new List<EMCElement>());
                foreach (EMCElement emcElement in elements)
                    recordsByHeader[emcElement.HeaderId].Add(emcElement);
                return new RecordsByHeadersResponse(recordsByHeader);
            }
            catch (Exception ex)
            {
                return Base.Models.ResponseBase.WithStatus<RecordsByHeadersResponse>(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        public async Task<RecordsByPatientsResponse> GetRecordsByPatients(
            RecordsByPatientsRequest request)
        {
            if (request == null)
                return Base.Models.ResponseBase.WithStatus<RecordsByPatientsResponse>(HttpStatusCode.BadRequest, "Не корректный запрос!");
            // An empty patient list is rejected just like a missing one.
            if (request.Patients == null || request.Patients.Count == 0)
                return Base.Models.ResponseBase.WithStatus<RecordsByPatientsResponse>(HttpStatusCode.BadRequest, "Не корректный запрос! Не заполнен параметр \"Patients\"!");
            try
            {
                Dictionary<ulong, ILibId> patientMap;
                CoreLib.Models.Filter filter = Common.FilterHendler.ToFilter(request, out patientMap);
                // patientMap maps the numeric PatientId on each record back to the caller's
                // ILibId. Without it the records cannot be grouped, so the call stops here.
                if (patientMap == null)
                    return Base.Models.ResponseBase.WithStatus<RecordsByPatientsResponse>(HttpStatusCode.InternalServerError, "Не удалось сформировать карту пациентов!");
                // Here the extended query always gets false as its second argument, unlike the
                // headers variant.
                List<EMCElement> elements = new List<EMCElement>((await this._reader.GetRecordsByFilterExtended(filter, false)).Select(record => Converter.Convert(record)));
                // Each requested patient starts with an empty list, so patients with no records
                // still appear. Duplicate patients make ToDictionary throw into the catch.
                Dictionary<ILibId, List<EMCElement>> recordsByPatient = request.Patients.ToDictionary(k => k, v => new List<EMCElement>());
                foreach (EMCElement emcElement in elements)
                {
                    // There are two lookups: from the numeric id to the request key, then from the
                    // key to its list. A PatientId missing from either map throws and ends as
                    // InternalServerError.
                    ILibId key = patientMap[emcElement.PatientId];
                    recordsByPatient[key].Add(emcElement);
                }
                return new RecordsByPatientsResponse(recordsByPatient);
            }
            catch (Exception ex)
            {
                return Base.Models.ResponseBase.WithStatus<RecordsByPatientsResponse>(HttpStatusCode.InternalServerError, ex.Message);
            }
        }
    }
}
