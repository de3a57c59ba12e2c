// Saves a small record tree and reads its header back, as a user of the library would.
// Usage: dotnet run --project example [tarantoolCnnStr] [mongoDbCnnStr]
using EMC.Api.Base.Models.Reading.Requests;
using EMC.Api.Base.Models.Shared.SatelliteData;
using EMC.Api.Base.Models.Shared.SatelliteData.Table;
using EMC.Api.Base.Models.Writing.Requests;
using EMC.Api.Lib.Init;
using EMC.Api.Lib.Models;
using EMC.CoreLib.Data.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

var tarantoolCnnStr = args.Length > 0 ? args[0] : "tarantool://localhost:3301";
var mongoDbCnnStr = args.Length > 1 ? args[1] : "mongodb://localhost:27017/emc";

var (reader, writer) = Factory.Create(tarantoolCnnStr, mongoDbCnnStr);
EntryPoint.InitIfNeed(reader, writer);

// A root, a header under it with a measured temperature, and a child under the header.
var items = new List<EMCElement>
{
    new EMCElement { Type = EMCDataType.PROTOCOL, EndId = "1", PatientId = 42, CreationTime = DateTime.UtcNow,
        TreeHelper = new EMCTreeHelper { SelfPointer = 0, RootPointer = 0, HeaderPointer = 1, IsRoot = true } },
    new EMCElement { Type = EMCDataType.SUBPROTOCOL, EndId = "2", PatientId = 42, CreationTime = DateTime.UtcNow,
        SatelliteData = new Container(null, new List<ValueUnit> { new ValueUnit(36.6, "°C") }, null, null, null),
        TreeHelper = new EMCTreeHelper { SelfPointer = 1, RootPointer = 0, HeaderPointer = 1, IsHeader = true, ParentPointer = 0 } },
    new EMCElement { Type = EMCDataType.USERDATA, EndId = "3", PatientId = 42, CreationTime = DateTime.UtcNow, ValueA = 1,
        TreeHelper = new EMCTreeHelper { SelfPointer = 2, RootPointer = 0, HeaderPointer = 1, ParentPointer = 1 } },
};

var saved = await EntryPoint.Writer.AddRecordsTree(new SavingRequest { Items = items });
Console.WriteLine($"Saved: {saved.StatusCode}");
var read = await EntryPoint.Reader.GetRecordsByHeaderId(new ByHeaderRequest { Id = items[1].Id });
Console.WriteLine(JsonConvert.SerializeObject(read, Formatting.Indented));
