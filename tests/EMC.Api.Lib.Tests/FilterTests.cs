/*
 * Tests run the library's reader and writer end to end. Each test takes its pair from
 * TestTree.Create, saves trees made by TestTree.Build through the writer, then reads them back by
 * headers, by patients or by header id. The tests index a saved tree's elements by position and
 * use index 1 as the header id. Several expected values rest on how Build lays out dates, start
 * and end ids, departments and clinics. Failing requests are checked by their HTTP status, while
 * ToFilter is checked by the exception it throws.
 */
using EMC.Api.Base.Models.Enums;
using EMC.Api.Base.Models.Reading.Requests;
using EMC.Api.Base.Models.Reading.Responses;
using EMC.Api.Base.Models.Writing.Requests;
using EMC.Api.Base.Models.Writing.Responses;
using EMC.Api.Lib.Common;
using EMC.Api.Lib.Models;
using EMC.CoreLib.Data.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using UMKBCoreAPI.Common;
using UMKBCoreAPI.Interfaces;
using Xunit;

namespace EMC.Api.Lib.Tests
{
    public class FilterTests
    {
        [Fact]
        public async Task RecordsByHeadersAreGroupedByHeader()
        {
            var (reader, writer) = TestTree.Create();
            var first = await TestTree.Save(writer, TestTree.Build());
            var second = await TestTree.Save(writer, TestTree.Build());
            var empty = Guid.NewGuid().ToString();
            await writer.CancelRecords(new CancellationRequest { Ids = new List<string> { first[2].Id } });
            var request = new RecordsByHeadersRequest { Headers = new List<string> { first[1].Id, second[1].Id, empty } };

            var actual = await reader.GetRecordsByHeaders(request);
            // The same request object is sent again with only the flag changed, so both reads
            // cover the same three headers.
            request.TryGetAll = true;
            var all = await reader.GetRecordsByHeaders(request);

            Assert.Equal(2, actual.Records[first[1].Id].Count);
            Assert.Equal(second.Select(e => e.Id), actual.Records[second[1].Id].Select(e => e.Id));
            Assert.Empty(actual.Records[empty]);
            Assert.Equal(first.Select(e => e.Id), all.Records[first[1].Id].Select(e => e.Id));
        }

        /// <summary>
        /// Each criterion beside the header narrows the header's records to those of one index.
        /// </summary>
        [Theory]
        [InlineData("patients", -1)]
        [InlineData("from", 2)]
        [InlineData("to", 0)]
        [InlineData("starts", 2)]
        [InlineData("ends", 1)]
        [InlineData("departments", 1)]
        [InlineData("clinics", 0)]
        public async Task EveryCriterionNarrowsTheRecords(string criterion, int expected)
        {
            var (reader, writer) = TestTree.Create();
            // The patient id is GetLongID(1, 9), that is (1 << 32) | 9 = 4294967305. The
            // "patients" case asks for lib 9, id 1, the swapped pair, and so expects no record
            // (-1).
            var items = await TestTree.Save(writer, TestTree.Build(patientId: Converters.GetLongID(1, 9)));
            var request = new RecordsByHeadersRequest { Headers = new List<string> { items[1].Id } };
            // Each case sets one criterion beside the header. The index it expects (from 2, to 0,
            // starts 2, ends 1, departments 1, clinics 0) holds only for the tree Build makes, so
            // changing Build means updating the InlineData.
            switch (criterion)
            {
                case "patients": request.Patients = new List<ILibId> { new LibId { Lib = 9, Id = 1 } }; break;
                case "from": request.DateFrom = items[2].CreationTime; break;
                case "to": request.DateTo = items[0].CreationTime; break;
                case "starts": request.StartPoints = new List<string> { items[1].Id }; break;
                case "ends": request.EndPoints = new List<string> { "101" }; break;
                case "departments": request.Departments = new List<ILibId> { new LibId { Lib = 2, Id = 1 } }; break;
                case "clinics": request.Clinics = new List<ILibId> { new LibId { Lib = 3, Id = 0 } }; break;
            }

            var found = (await reader.GetRecordsByHeaders(request)).Records[items[1].Id];

            // A negative index means an empty result. Any other index means exactly that one
            // record, so a criterion that lets a second record through fails here.
            Assert.Equal(expected < 0 ? new string[0] : new[] { items[expected].Id }, found.Select(e => e.Id));
        }

        [Fact]
        public async Task RecordsByHeadersRefuseBadRequests()
        {
            var (reader, _) = TestTree.Create();

            Assert.Equal(HttpStatusCode.BadRequest, (await reader.GetRecordsByHeaders(null)).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await reader.GetRecordsByHeaders(new RecordsByHeadersRequest())).StatusCode);
            // An empty header list gives 400, but a header that does not parse gives 500, so the
            // two failures are told apart by status.
            Assert.Equal(HttpStatusCode.InternalServerError, (await reader.GetRecordsByHeaders(new RecordsByHeadersRequest { Headers = new List<string> { "not-a-guid" } })).StatusCode);
        }

        [Fact]
        public async Task RecordsByPatientsAreGroupedUnderTheCallersIds()
        {
            var (reader, writer) = TestTree.Create();
            var first = new LibId { Lib = 1, Id = 10 };
            var second = new LibId { Lib = 1, Id = 20 };
            await TestTree.Save(writer, TestTree.Build(Converters.GetLongID(first.Lib, first.Id)));
            await TestTree.Save(writer, TestTree.Build(Converters.GetLongID(second.Lib, second.Id)));

            var found = await reader.GetRecordsByPatients(new RecordsByPatientsRequest { Patients = new List<ILibId> { first, second } });

            Assert.Equal(HttpStatusCode.OK, found.StatusCode);
            Assert.All(found.Records[first], e => Assert.Equal(Converters.GetLongID(1, 10), e.PatientId));
            Assert.All(found.Records[second], e => Assert.Equal(Converters.GetLongID(1, 20), e.PatientId));
            // Each saved tree gives three records to its patient. Both counts are 3, so the
            // assertion does not depend on the order in which the dictionary lists its values.
            Assert.Equal(new[] { 3, 3 }, found.Records.Values.Select(v => v.Count));
        }

        [Fact]
        public async Task RecordsByPatientsRefuseRequestsWithoutPatients()
        {
            var (reader, _) = TestTree.Create();

            Assert.Equal(HttpStatusCode.BadRequest, (await reader.GetRecordsByPatients(null)).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await reader.GetRecordsByPatients(new RecordsByPatientsRequest { Patients = new List<ILibId>() })).StatusCode);
        }

        [Fact]
        public void ToFilterThrowsWithoutCriteriaOrOnABadHeader()
        {
            Assert.Throws<ArgumentNullException>(() => new RecordsByHeadersRequest { Headers = new List<string>() }.ToFilter(out _));
            // "1.2" is a dotted number, not a Guid. Assert.Throws<Exception> passes only for that
            // exact type, not for a subclass such as ArgumentException.
            Assert.Throws<Exception>(() => new RecordsByHeadersRequest { Headers = new List<string> { "1.2" } }.ToFilter(out _));
        }

        [Fact]
        public async Task ReplacingMarksTheHeadersRecordsAndStoresTheNewOnes()
        {
            var (reader, writer) = TestTree.Create();
            var old = await TestTree.Save(writer, TestTree.Build());
            var replacement = TestTree.Build();
            var nothing = Guid.NewGuid().ToString();

            // The unknown header is listed first; its ERROR result must not stop the known header
            // from being replaced in the same call.
            var replaced = await writer.ReplaceRecordsByHeaderIds(new ReplaceRecordsByHeaderIdsRequest
            {
                Author = 3,
                ReplaceDatas = new Dictionary<string, List<EMCElement>> { [nothing] = TestTree.Build(), [old[1].Id] = replacement },
            });

            Assert.Equal(ReplaceStatus.ERROR, replaced.Results[nothing].Status);
            Assert.Equal(ReplaceStatus.OK, replaced.Results[old[1].Id].Status);
            var all = await reader.GetRecordsByHeaders(new RecordsByHeadersRequest { Headers = new List<string> { old[1].Id }, TryGetAll = true });
            // TryGetAll is needed here because after the replacement none of the old header's
            // records is actual, and each must carry REPLACED.
            Assert.All(all.Records[old[1].Id], e => Assert.Equal(EMCDataStatus.REPLACED, e.Status));
            // GetRecordsByHeaderId returns a ResponseBase, so the cast to EMCItemContainer is
            // needed to reach Items.
            Assert.Empty(((EMCItemContainer)await reader.GetRecordsByHeaderId(new ByHeaderRequest { Id = old[1].Id })).Items);
            Assert.Equal(3, ((EMCItemContainer)await reader.GetRecordsByHeaderId(new ByHeaderRequest { Id = replacement[1].Id })).Items.Length);
        }

        [Fact]
        public async Task ReplacingRefusesBadRequestsAndReplacesNothing()
        {
            var (reader, writer) = TestTree.Create();
            var old = await TestTree.Save(writer, TestTree.Build());
            var twoProtocols = TestTree.Build();
            twoProtocols[1].Type = EMCDataType.PROTOCOL;
            // The four requests are wrong in different ways: no Author (it stays 0), no
            // ReplaceDatas, a valid key next to one that does not parse, and a tree whose header
            // is turned into a second protocol.
            var bad = new[]
            {
                new ReplaceRecordsByHeaderIdsRequest { ReplaceDatas = new Dictionary<string, List<EMCElement>> { [old[1].Id] = TestTree.Build() } },
                new ReplaceRecordsByHeaderIdsRequest { Author = 3 },
                new ReplaceRecordsByHeaderIdsRequest { Author = 3, ReplaceDatas = new Dictionary<string, List<EMCElement>> { [old[1].Id] = TestTree.Build(), ["not-a-guid"] = TestTree.Build() } },
                new ReplaceRecordsByHeaderIdsRequest { Author = 3, ReplaceDatas = new Dictionary<string, List<EMCElement>> { [old[1].Id] = twoProtocols } },
            };

            foreach (var request in bad)
                Assert.Equal(HttpStatusCode.BadRequest, (await writer.ReplaceRecordsByHeaderIds(request)).StatusCode);

            // The old header still has its three actual records. So even the third request, whose
            // own key was valid, must be refused as a whole before anything is replaced.
            Assert.Equal(3, ((EMCItemContainer)await reader.GetRecordsByHeaderId(new ByHeaderRequest { Id = old[1].Id })).Items.Length);
        }
    }
}
