// Stand-in for the EMC.Api.Base package (the maker's API contract, served by no registry): the
// request and response models, enums and results that EMC.Api.Lib reads and builds.
using EMC.Api.Base.Models.Enums;
using EMC.Api.Lib.Models;
using System;
using System.Collections.Generic;
using System.Net;
using UMKBCoreAPI.Interfaces;
using UMKBCoreAPI.Models.Api.Responses;

namespace EMC.Api.Base.Models
{
    public class ResponseBase
    {
        public HttpStatusCode StatusCode { get; set; }

        public Alert Alert { get; set; }

        public static T Ok<T>() where T : ResponseBase, new() => new T { StatusCode = HttpStatusCode.OK };

        public static T WithStatus<T>(HttpStatusCode statusCode, string message) where T : ResponseBase, new()
        {
            return new T { StatusCode = statusCode, Alert = new Alert { Message = message, Code = statusCode.ToString() } };
        }
    }
}

namespace EMC.Api.Base.Models.Enums
{
    /// <summary>
    /// Numbered as the core EMCDataType, since Converter casts between the two.
    /// </summary>
    public enum ElementType
    {
        Protocol = 1,
        SubProtocol = 2,
        UserData = 3,
    }

    /// <summary>
    /// Numbered as the core EMCDataStatus, since Converter casts between the two.
    /// </summary>
    public enum ElementStatus
    {
        Replaced = 1,
    }

    public enum ReplaceStatus
    {
        OK,
        ERROR,
    }
}

namespace EMC.Api.Base.Models.Shared
{
    public class ReplaceResult
    {
        public ReplaceResult(ReplaceStatus status, string comment)
        {
            this.Status = status;
            this.Comment = comment;
        }

        public ReplaceStatus Status { get; }

        public string Comment { get; }
    }
}

namespace EMC.Api.Base.Models.Reading.Shared
{
    public abstract class ARecordsByFilterRequestBase
    {
        public List<string> Headers { get; set; }

        public List<string> StartPoints { get; set; }

        public List<string> EndPoints { get; set; }

        public List<ILibId> Patients { get; set; }

        public List<ILibId> Departments { get; set; }

        public List<ILibId> Clinics { get; set; }

        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }
    }
}

namespace EMC.Api.Base.Models.Reading.Requests
{
    public class ByHeaderRequest
    {
        public string Id { get; set; }
    }

    public class PatientsMaskRequest
    {
        public ulong PatientId { get; set; }

        public DateTime? Timestamp { get; set; }
    }

    public class PatientsEntitiesCheckRequest
    {
        public ulong PatientId { get; set; }

        public string[] EntitiesIds { get; set; }
    }

    public class RecordsByHeadersRequest : Shared.ARecordsByFilterRequestBase
    {
        public bool TryGetAll { get; set; }
    }

    public class RecordsByPatientsRequest : Shared.ARecordsByFilterRequestBase
    {
    }
}

namespace EMC.Api.Base.Models.Reading.Responses
{
    public class EMCItemContainer : ResponseBase
    {
        public EMCElement[] Items { get; set; }

        public static EMCItemContainer Ok(EMCElement[] items) => new EMCItemContainer { StatusCode = HttpStatusCode.OK, Items = items };
    }

    public class PatientsEntitiesCheckResponse : ResponseBase
    {
        public Dictionary<string, bool> Entities { get; set; }

        public static PatientsEntitiesCheckResponse Ok(Dictionary<string, bool> entities) => new PatientsEntitiesCheckResponse { StatusCode = HttpStatusCode.OK, Entities = entities };
    }

    public class RecordsByHeadersResponse : ResponseBase
    {
        public RecordsByHeadersResponse()
        {
        }

        public RecordsByHeadersResponse(Dictionary<string, List<EMCElement>> records)
        {
            this.StatusCode = HttpStatusCode.OK;
            this.Records = records;
        }

        public Dictionary<string, List<EMCElement>> Records { get; set; }
    }

    public class RecordsByPatientsResponse : ResponseBase
    {
        public RecordsByPatientsResponse()
        {
        }

        public RecordsByPatientsResponse(Dictionary<ILibId, List<EMCElement>> records)
        {
            this.StatusCode = HttpStatusCode.OK;
            this.Records = records;
        }

        public Dictionary<ILibId, List<EMCElement>> Records { get; set; }
    }
}

namespace EMC.Api.Base.Models.Writing.Requests
{
    public class SavingRequest
    {
        public List<EMCElement> Items { get; set; }
    }

    public class CancellationRequest
    {
        public List<string> Ids { get; set; }
    }

    public class ReplaceRecordsByHeaderIdsRequest
    {
        public ulong Author { get; set; }

        /// <summary>
        /// The new elements of each replaced header, keyed by the header's id.
        /// </summary>
        public Dictionary<string, List<EMCElement>> ReplaceDatas { get; set; }
    }
}

namespace EMC.Api.Base.Models.Writing.Responses
{
    public class SavingResponse : ResponseBase
    {
    }

    public class CancellationResponse : ResponseBase
    {
    }

    public class ReplaceRecordsByHeaderIdsResponse : ResponseBase
    {
        public ReplaceRecordsByHeaderIdsResponse()
        {
        }

        public ReplaceRecordsByHeaderIdsResponse(Dictionary<string, Shared.ReplaceResult> results)
        {
            this.StatusCode = HttpStatusCode.OK;
            this.Results = results;
        }

        public Dictionary<string, Shared.ReplaceResult> Results { get; set; }
    }
}
