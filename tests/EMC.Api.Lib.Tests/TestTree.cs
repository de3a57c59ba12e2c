using EMC.Api.Base.Interfaces;
using EMC.Api.Base.Models.Writing.Requests;
using EMC.Api.Lib.Init;
using EMC.Api.Lib.Models;
using EMC.CoreLib.Data.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using UMKBCoreAPI.Common;
using Xunit;

namespace EMC.Api.Lib.Tests
{
    /// <summary>
    /// A store of the test's own, and the small record tree the tests save in it.
    /// </summary>
    internal static class TestTree
    {
        public static readonly DateTime Start = DateTime.UtcNow.AddHours(-1);

        /// <summary>
        /// Connection strings that name a store of the caller's own.
        /// </summary>
        public static (string, string) NewStore() => ("tarantool-" + Guid.NewGuid(), "mongodb-test");

        public static (IReader, IWriter) Create()
        {
            var (tarantool, mongo) = NewStore();
            return Factory.Create(tarantool, mongo);
        }

        /// <summary>
        /// A Protocol root (0), a SubProtocol header (1) under the root, and a UserData child (2)
        /// under the header that starts at it; element i has EndId "10i", department (2, i) and
        /// clinic (3, i), and was created i minutes after Start.
        /// </summary>
        public static List<EMCElement> Build(ulong patientId = 1) =>
            Enumerable.Range(0, 3).Select(i => new EMCElement
            {
                TreeHelper = new EMCTreeHelper { SelfPointer = i, RootPointer = 0, HeaderPointer = 1, IsRoot = i == 0, IsHeader = i == 1, ParentPointer = i == 0 ? null : i - 1, StartPointer = i == 2 ? 1 : null },
                Type = (EMCDataType)(i + 1),
                EndId = "10" + i,
                PatientId = patientId,
                DepartmentId = Converters.GetLongID(2, (uint)i),
                ClinicId = Converters.GetLongID(3, (uint)i),
                CreationTime = Start.AddMinutes(i),
            }).ToList();

        public static async Task<List<EMCElement>> Save(IWriter writer, List<EMCElement> items)
        {
            Assert.Equal(HttpStatusCode.OK, (await writer.AddRecordsTree(new SavingRequest { Items = items })).StatusCode);
            return items;
        }
    }
}
