// Stand-in for the EMC.CoreLib package (the maker's core store, served by no registry): the
// satellite data of a record, immutable, as MongoDB.Bson maps it into the record's BSON value.
using System.Collections.Generic;

namespace EMC.CoreLib.Data.Shared.SatelliteData
{
    public record Container(List<Table.ValueConcept> ValueConcepts, List<Table.ValueUnit> ValueUnits, List<Table.ValueRangeUnit> ValueRangeUnits, List<Table.ValueRatioUnit> ValueRatioUnits, List<Table.ValueRatio2Unit> ValueRatio2Units);

    public record ProtocolContainer(List<Visual.VisualData> VisualDatas);
}

namespace EMC.CoreLib.Data.Shared.SatelliteData.Table
{
    public record ValueConcept(string Value, uint Lib, uint Id);

    public record ValueUnit(double Value, string Unit);

    public record ValueRangeUnit(double Value1, double Value2, string Unit);

    public record ValueRatioUnit(double Value1, double Value2, string Unit);

    public record ValueRatio2Unit(double Value1, double Value2, string Unit);
}

namespace EMC.CoreLib.Data.Shared.SatelliteData.Visual
{
    public record VisualData(string PathToOrigin, List<Shared.Categori> Categories, List<Shared.PickOut> PickOuts);
}

namespace EMC.CoreLib.Data.Shared.SatelliteData.Visual.Shared
{
    public record Categori(uint Lib, uint Id, string Name);

    public record PickOut(string Serial, string SerialName, List<ImageData> ImageDatas, List<Anotation> Anotations);

    public record ImageData(int Layer, int Width, int Height, string Name);

    public record Anotation(int Id, bool IsScrowd, int Layer, int CategoryIndex, List<Segmentation> Segmentations, Box Box, double Area);

    public record Segmentation(int Count, double X, double Y);

    public record Box(double TopLeftX, double TopLeftY, double Width, double Height);
}
