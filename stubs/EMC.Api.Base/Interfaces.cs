// Stand-in for the EMC.Api.Base package (the maker's API contract, served by no registry): the
// reading and writing contracts that Reader and Writer implement.
using EMC.Api.Base.Models;
using EMC.Api.Base.Models.Reading.Requests;
using EMC.Api.Base.Models.Reading.Responses;
using EMC.Api.Base.Models.Writing.Requests;
using EMC.Api.Base.Models.Writing.Responses;
using System.Threading.Tasks;

namespace EMC.Api.Base.Interfaces
{
    public interface IReader
    {
        Task<ResponseBase> GetRecordsByHeaderId(ByHeaderRequest req);

        Task<ResponseBase> GetPatientMask(PatientsMaskRequest req);

        Task<ResponseBase> CheckEntities(PatientsEntitiesCheckRequest req);

        Task<RecordsByHeadersResponse> GetRecordsByHeaders(RecordsByHeadersRequest request);

        Task<RecordsByPatientsResponse> GetRecordsByPatients(RecordsByPatientsRequest request);
    }

    public interface IWriter
    {
        Task<SavingResponse> AddRecordsTree(SavingRequest savingRequest);

        Task<CancellationResponse> CancelRecords(CancellationRequest request);

        Task<ReplaceRecordsByHeaderIdsResponse> ReplaceRecordsByHeaderIds(ReplaceRecordsByHeaderIdsRequest request);
    }
}
