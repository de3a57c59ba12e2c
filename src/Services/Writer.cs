/*
 * Adapts IEMCWriter operations to API requests. Each method converts incoming elements or ids into
 * core types, awaits the core writer, and reports either success or InternalServerError with the
 * exception message. The replace operation first validates the whole request and answers
 * BadRequest before anything is written. It then replaces each header's records one at a time and
 * records a separate status per header, so a failure on one header does not stop the rest.
 */
using EMC.Api.Base.Interfaces;
using EMC.Api.Base.Models;
using EMC.Api.Base.Models.Enums;
using EMC.Api.Base.Models.Shared;
using EMC.Api.Base.Models.Writing.Requests;
using EMC.Api.Base.Models.Writing.Responses;
using EMC.Api.Lib.Models;
using EMC.Api.Lib.Utils;
using EMC.CoreLib.Data;
using EMC.CoreLib.Data.Enums;
using EMC.CoreLib.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using UMKBCoreAPI.Models.Api.Responses;

namespace EMC.Api.Lib.Services
{
    public class Writer : IWriter
    {
        private readonly IEMCWriter _writer;

        public Writer(IEMCWriter writer)
        {
            this._writer = writer;
        }

        public async Task<SavingResponse> AddRecordsTree(SavingRequest savingRequest)
        {
            try
            {
                // The whole item tree is converted and handed to the core writer in one call. Any
                // failure, including a conversion error, becomes a 500 response with the
                // exception's message.
                await this._writer.AddRecordsTree(Converter.Convert(savingRequest.Items));
                return ResponseBase.Ok<SavingResponse>();
            }
            catch (Exception ex)
            {
                return ResponseBase.WithStatus<SavingResponse>(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        public async Task<CancellationResponse> CancelRecords(
            CancellationRequest request)
        {
            try
            {
                // Select is lazy, so ids are converted while the core writer enumerates them,
                // still inside this try. Zero is passed as the second argument.
                await this._writer.CancelRecords(request.Ids.Select(i => CoreLib.Utils.Converter.Convert(i)), 0UL);
                return ResponseBase.Ok<CancellationResponse>();
            }
            catch (Exception ex)
            {
                return ResponseBase.WithStatus<CancellationResponse>(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        public async Task<ReplaceRecordsByHeaderIdsResponse> ReplaceRecordsByHeaderIds(
            ReplaceRecordsByHeaderIdsRequest request)
        {
            if (request == null)
                return ResponseBase.WithStatus<ReplaceRecordsByHeaderIdsResponse>(HttpStatusCode.BadRequest, "Не корректный запрос!");
            // An Author of zero counts as not filled in.
            if (request.Author == 0UL)
                return ResponseBase.WithStatus<ReplaceRecordsByHeaderIdsResponse>(HttpStatusCode.BadRequest, "Не корректный запрос! Не заполнен параметр \"Author\"!");
            if (request.ReplaceDatas == null || request.ReplaceDatas.Count == 0)
                return ResponseBase.WithStatus<ReplaceRecordsByHeaderIdsResponse>(HttpStatusCode.BadRequest, "Не корректный запрос! Не заполнен параметр \"ReplaceDatas\"!");
            // headerIds and headerKeys link each header key with its parsed id; a repeated Guid in
            // another key form rejects the request.
            Dictionary<string, EMCId> headerIds = new Dictionary<string, EMCId>();
            Dictionary<EMCId, string> headerKeys = new Dictionary<EMCId, string>();
            foreach (KeyValuePair<string, List<EMCElement>> replaceData in request.ReplaceDatas)
            {
                Guid newHeaderGuid;
                // Every key must parse as a Guid. A key such as "12" fails here and rejects the
                // whole request.
                if (!Guid.TryParse(replaceData.Key, out newHeaderGuid))
                    return ResponseBase.WithStatus<ReplaceRecordsByHeaderIdsResponse>(HttpStatusCode.BadRequest, "Не корректный идентификатор [" + replaceData.Key + "] заголовка!");
                EMCId emcId = new EMCId(newHeaderGuid);
                headerIds.Add(replaceData.Key, emcId);
                // Different strings can parse to the same Guid, for example the same value with
                // and without braces or in another letter case. The second such key is rejected as
                // a repeated header.
                if (!headerKeys.TryAdd(emcId, replaceData.Key))
                    return ResponseBase.WithStatus<ReplaceRecordsByHeaderIdsResponse>(HttpStatusCode.BadRequest, "Не корректный запрос! Повтор заголовка [" + replaceData.Key + "]!");
                // A header may hold at most one PROTOCOL element. Any number of elements of other
                // types pass.
                bool protocolSeen = false;
                foreach (EMCElement emcElement in replaceData.Value)
                {
                    if (emcElement.Type == EMCDataType.PROTOCOL)
                    {
                        if (protocolSeen)
                            return ResponseBase.WithStatus<ReplaceRecordsByHeaderIdsResponse>(HttpStatusCode.BadRequest, "Не корректный запрос! Попытка записать нескольких протоколов поверх одного \"" + replaceData.Key + "\"!");
                        protocolSeen = true;
                    }
                }
            }
            // Writing starts only after every header has passed validation, so a rejected request
            // never leaves some headers replaced and others not.
            try
            {
                Dictionary<string, ReplaceResult> result = new Dictionary<string, ReplaceResult>();
                foreach (KeyValuePair<string, List<EMCElement>> replacedDataKVP in request.ReplaceDatas)
                {
                    ReplaceStatus status = ReplaceStatus.OK;
                    string comment = null;
                    // Reuses the Guid parsed during validation, so each key is parsed only once.
                    EMCId newHeaderIdKey = headerIds[replacedDataKVP.Key];
                    try
                    {
                        // Each header's elements are converted and written with the request's
                        // author and the REPLACED status. Headers are processed one after another,
                        // in the order ReplaceDatas enumerates them.
                        await this._writer.ReplaceRecordsByHeaderIds(Converter.Convert(replacedDataKVP.Value), newHeaderIdKey, request.Author, EMCDataStatus.REPLACED);
                    }
                    catch (Exception)
                    {
                        // The exception text is not kept. The header gets ERROR with this fixed
                        // comment, and the loop moves on to the next header.
                        comment = "Ошибка попытке замены протокола [" + replacedDataKVP.Key + "]!";
                        status = ReplaceStatus.ERROR;
                    }
                    // A header that was written successfully gets OK with a null comment.
                    result.Add(replacedDataKVP.Key, new ReplaceResult(status, comment));
                }
                ReplaceRecordsByHeaderIdsResponse response = new ReplaceRecordsByHeaderIdsResponse(result);
                // The alert is OK even when some headers ended in ERROR, so callers must check
                // each ReplaceResult.
                response.Alert = Alert.GetOk("Успешный запрос.", "OK");
                return response;
            }
            catch (Exception ex)
            {
                return ResponseBase.WithStatus<ReplaceRecordsByHeaderIdsResponse>(HttpStatusCode.InternalServerError, ex.Message);
            }
        }
    }
}
