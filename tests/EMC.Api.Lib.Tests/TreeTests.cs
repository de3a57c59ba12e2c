/*
 * Round-trip tests for the record-tree reader and writer. Most tests make a store of their own
 * with `TestTree`, save the three-record tree from `TestTree.Build`, and read it back, either
 * through the API reader or through the core reader for raw stored values. The tests cover id
 * assignment and linking, satellite data, stored JSON data, error answers for bad ids, the patient
 * mask at a moment, the entity check, and cancellation.
 */
using EMC.Api.Base.Models.Reading.Requests;
using EMC.Api.Base.Models.Reading.Responses;
using EMC.Api.Base.Models.Shared.SatelliteData;
using EMC.Api.Base.Models.Shared.SatelliteData.Table;
using EMC.Api.Base.Models.Shared.SatelliteData.Visual;
using EMC.Api.Base.Models.Shared.SatelliteData.Visual.Shared;
using EMC.Api.Base.Models.Writing.Requests;
using EMC.Api.Lib.Init;
using EMC.Api.Lib.Models;
using EMC.CoreLib.Data;
using EMC.CoreLib.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace EMC.Api.Lib.Tests
{
    public class TreeTests
    {
        [Fact]
        public async Task SavedTreeGetsNewLinkedIdsAndIsReadBackByHeader()
        {
            var (reader, writer) = TestTree.Create();
            var items = await TestTree.Save(writer, TestTree.Build());
            var (root, header, child) = (items[0], items[1], items[2]);
            // The writer replaces each element's id with a new Guid string in the list passed in,
            // so later lookups use these ids.
            Assert.All(items, e => Assert.True(Guid.TryParse(e.Id, out _)));

            var read = (EMCItemContainer)await reader.GetRecordsByHeaderId(new ByHeaderRequest { Id = header.Id });

            Assert.Equal(new[] { root.Id, header.Id, child.Id }, read.Items.Select(e => e.Id));
            // The tree's pointers are turned into ids: `HeaderPointer` 1 and `RootPointer` 0
            // become the header and root ids on every record.
            Assert.All(read.Items, e => Assert.Equal((header.Id, root.Id), (e.HeaderId, e.RootId)));
            // `ParentPointer` values null, 0 and 1 map to null, the root id and the header id.
            Assert.Equal(new[] { null, root.Id, header.Id }, read.Items.Select(e => e.ParentId));
            // Only the child has a `StartPointer` (1), so only its `StartId` is set, and it is the
            // header id.
            Assert.Equal(new[] { null, null, header.Id }, read.Items.Select(e => e.StartId));
        }

        [Fact]
        public async Task SatelliteDataComesBackEqual()
        {
            var (reader, writer) = TestTree.Create();
            var items = TestTree.Build();
            var box = new Box(1.5, 2, 30, 40);
            var anotation = new Anotation(7, false, 1, 0, new List<Segmentation> { new Segmentation(2, 3.5, 4.5) }, box, 1200);
            var pickOut = new PickOut("S1", "Series", new List<ImageData> { new ImageData(1, 640, 480, "a.png") }, new List<Anotation> { anotation });
            items[0].ProtocolSatelliteData = new ProtocolContainer(new List<VisualData> { new VisualData("/img/a", new List<Categori> { new Categori(4, 5, "Lesion") }, new List<PickOut> { pickOut }) });
            items[1].SatelliteData = new Container(new List<ValueConcept> { new ValueConcept("yes", 1, 2) }, new List<ValueUnit> { new ValueUnit(36.6, "C") },
                new List<ValueRangeUnit> { new ValueRangeUnit(1, 2, "mm") }, null, new List<ValueRatio2Unit> { new ValueRatio2Unit(120, 80, "mmHg") });
            await TestTree.Save(writer, items);

            var read = (EMCItemContainer)await reader.GetRecordsByHeaderId(new ByHeaderRequest { Id = items[1].Id });

            // The data is compared as JSON text, so nested objects are compared by content rather
            // than by reference.
            Assert.Equal(JsonConvert.SerializeObject(items[0].ProtocolSatelliteData), JsonConvert.SerializeObject(read.Items[0].ProtocolSatelliteData));
            Assert.Equal(JsonConvert.SerializeObject(items[1].SatelliteData), JsonConvert.SerializeObject(read.Items[1].SatelliteData));
        }

        /// <summary>
        /// A private class unknown to the library, used to show that data of any class can be
        /// stored.
        /// </summary>
        private class Note
        {
            public string Text { get; set; }
        }

        [Fact]
        public async Task DataForJsonOfAnyClassIsStored()
        {
            var connection = TestTree.NewStore();
            // The connection strings are kept so the core reader below opens the same store the
            // writer saved to.
            var (_, writer) = Factory.Create(connection.Item1, connection.Item2);
            var items = TestTree.Build();
            items[2].SetDataForJson(new Note { Text = "seen" });
            await TestTree.Save(writer, items);

            var (coreReader, _, _) = EMCFactory.Create(connection.Item1, connection.Item2);
            var records = await coreReader.GetRecordsByHeaderId(CoreLib.Utils.Converter.Convert(items[1].Id), true);

            // `records[2]` is the child, and its stored BSON holds the `Note` property under its
            // own name.
            Assert.Equal("seen", records[2].BsonValue["Text"].AsString);
        }

        [Fact]
        public async Task BadIdsAnswer500WithTheMessage()
        {
            var (reader, writer) = TestTree.Create();

            // "not-an-id" is not a Guid, so the save fails, and the answer carries the bad id in
            // its alert message.
            var saved = await writer.AddRecordsTree(new SavingRequest { Items = new List<EMCElement> { new EMCElement { Id = "not-an-id", EndId = "1" } } });
            var read = await reader.GetRecordsByHeaderId(new ByHeaderRequest { Id = "not-a-header" });

            Assert.Equal(HttpStatusCode.InternalServerError, saved.StatusCode);
            Assert.Contains("not-an-id", saved.Alert.Message);
            Assert.Equal(HttpStatusCode.InternalServerError, read.StatusCode);
        }

        [Fact]
        public async Task PatientMaskHoldsTheRecordsOfTheMoment()
        {
            var (reader, writer) = TestTree.Create();
            await TestTree.Save(writer, TestTree.Build(patientId: 5));
            // Both patients' trees share one store, so the mask must pick records by patient.
            await TestTree.Save(writer, TestTree.Build(patientId: 6));

            var now = (EMCItemContainer)await reader.GetPatientMask(new PatientsMaskRequest { PatientId = 5 });
            // The records were created at `Start`, `Start` plus 1 minute and `Start` plus 2
            // minutes. At `Start` plus 30 seconds only the root exists, so one record comes back.
            var before = (EMCItemContainer)await reader.GetPatientMask(new PatientsMaskRequest { PatientId = 5, Timestamp = TestTree.Start.AddSeconds(30) });

            Assert.Equal(3, now.Items.Length);
            Assert.All(now.Items, e => Assert.Equal(5UL, e.PatientId));
            Assert.Equal(TestTree.Start, Assert.Single(before.Items).CreationTime);
        }

        [Fact]
        public async Task CheckEntitiesTellsWhichIdsThePatientHas()
        {
            var (reader, writer) = TestTree.Create();
            var items = await TestTree.Save(writer, TestTree.Build(patientId: 5));
            var unknown = Guid.NewGuid().ToString();

            // The ids are checked as follows: the header's Guid and the child's `EndId` "102" are
            // known to patient 5; a fresh Guid is not; "neither" is left out of the result
            // altogether.
            var checkedIds = (PatientsEntitiesCheckResponse)await reader.CheckEntities(new PatientsEntitiesCheckRequest { PatientId = 5, EntitiesIds = new[] { items[1].Id, "102", unknown, "neither" } });

            Assert.Equal(new Dictionary<string, bool> { [items[1].Id] = true, ["102"] = true, [unknown] = false }, checkedIds.Entities);
        }

        [Fact]
        public async Task CancelledRecordsLeaveTheMaskAndTheHeader()
        {
            var (reader, writer) = TestTree.Create();
            var items = await TestTree.Save(writer, TestTree.Build(patientId: 5));

            // Cancelling the child alone removes it from both the patient mask and the by-header
            // read, while the root and the header stay.
            var cancelled = await writer.CancelRecords(new CancellationRequest { Ids = new List<string> { items[2].Id } });

            Assert.Equal(HttpStatusCode.OK, cancelled.StatusCode);
            var mask = (EMCItemContainer)await reader.GetPatientMask(new PatientsMaskRequest { PatientId = 5 });
            var byHeader = (EMCItemContainer)await reader.GetRecordsByHeaderId(new ByHeaderRequest { Id = items[1].Id });
            Assert.Equal(new[] { items[0].Id, items[1].Id }, mask.Items.Select(e => e.Id));
            Assert.Equal(new[] { items[0].Id, items[1].Id }, byHeader.Items.Select(e => e.Id));
        }
    }
}
