using EMC.Api.Base.Models.Reading.Requests;
using EMC.Api.Base.Models.Reading.Responses;
using System;
using System.Linq;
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
            Assert.All(items, e => Assert.True(Guid.TryParse(e.Id, out _)));

            var read = (EMCItemContainer)await reader.GetRecordsByHeaderId(new ByHeaderRequest { Id = header.Id });

            Assert.Equal(new[] { root.Id, header.Id, child.Id }, read.Items.Select(e => e.Id));
            Assert.All(read.Items, e => Assert.Equal((header.Id, root.Id), (e.HeaderId, e.RootId)));
        }
    }
}
