/*
 * Checks the library's start-up paths. One test registers the API services over a core reader and
 * writer in a dependency-injection container, then saves and reads a tree through the resolved
 * services. The other checks that `EntryPoint.InitIfNeed` keeps the first reader and writer pair
 * it receives.
 */
using EMC.Api.Base.Interfaces;
using EMC.Api.Base.Models.Reading.Requests;
using EMC.Api.Base.Models.Reading.Responses;
using EMC.Api.Lib.Init;
using EMC.CoreLib.Services;
using EMC.CoreLib.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;
using Xunit;

namespace EMC.Api.Lib.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task RegisteredServicesSaveAndRead()
        {
            var (tarantool, mongo) = TestTree.NewStore();
            // The third value from the factory goes unused, because only the core reader and
            // writer are put into the container.
            var (coreReader, coreWriter, _) = EMCFactory.Create(tarantool, mongo);
            var provider = new ServiceCollection()
                .AddSingleton(coreReader)
                .AddSingleton(coreWriter)
                .AddEMCApiServices()
                .BuildServiceProvider();

            var items = await TestTree.Save(provider.GetRequiredService<IWriter>(), TestTree.Build());
            // Saving writes the new ids back into the list, so `items[1]` is the header, and
            // reading by its id returns root, header and child.
            var read = (EMCItemContainer)await provider.GetRequiredService<IReader>().GetRecordsByHeaderId(new ByHeaderRequest { Id = items[1].Id });

            Assert.Equal(3, read.Items.Length);
        }

        [Fact]
        public void EntryPointKeepsTheFirstPair()
        {
            var (firstReader, firstWriter) = TestTree.Create();
            var (secondReader, secondWriter) = TestTree.Create();

            EntryPoint.InitIfNeed(firstReader, firstWriter);
            // The second call leaves the first pair in place rather than replacing it.
            EntryPoint.InitIfNeed(secondReader, secondWriter);

            Assert.Same(firstReader, EntryPoint.Reader);
            Assert.Same(firstWriter, EntryPoint.Writer);
        }
    }
}
