// Stand-in for the EMC.Api.Base package (the maker's API contract, served by no registry): the
// satellite data of an element as the API carries it, a table of values and annotated images.
using System.Collections.Generic;

namespace EMC.Api.Base.Models.Shared.SatelliteData
{
    public record Container(List<Table.ValueConcept> ValueConcepts, List<Table.ValueUnit> ValueUnits, List<Table.ValueRangeUnit> ValueRangeUnits, List<Table.ValueRatioUnit> ValueRatioUnits, List<Table.ValueRatio2Unit> ValueRatio2Units);

    public record ProtocolContainer(List<Visual.VisualData> VisualDatas);
}

namespace EMC.Api.Base.Models.Shared.SatelliteData.Table
{
    public record ValueConcept(string Value, uint Lib, uint Id);

    public record ValueUnit(double Value, string Unit);

    public record ValueRangeUnit(double Value1, double Value2, string Unit);

    public record ValueRatioUnit(double Value1, double Value2, string Unit);

    public record ValueRatio2Unit(double Value1, double Value2, string Unit);
}

namespace EMC.Api.Base.Models.Shared.SatelliteData.Visual
{
    public record VisualData(string PathToOrigin, List<Shared.Categori> Categories, List<Shared.PickOut> PickOuts);
}

namespace EMC.Api.Base.Models.Shared.SatelliteData.Visual.Shared
{
    public record Categori(uint Lib, uint Id, string Name);

    public record PickOut(string Serial, string SerialName, List<ImageData> ImageDatas, List<Anotation> Anotations);

    public record ImageData(int Layer, int Width, int Height, string Name);

    public record Anotation(int Id, bool IsScrowd, int Layer, int CategoryIndex, List<Segmentation> Segmentations, Box Box, double Area);

    public record Segmentation(int Count, double X, double Y);

    public record Box(double TopLeftX, double TopLeftY, double Width, double Height);
}
