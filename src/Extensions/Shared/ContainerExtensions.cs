/*
 * Converts the satellite-data Container between the API (Base) model, the core model and MongoDB
 * BSON. The two Try methods wrap BSON serialization and deserialization, turning any exception
 * into a false result plus error messages instead of throwing. ToCoreContainer and ToBaseContainer
 * rebuild a container one list at a time through per-item converters that copy fields one for one.
 * A null container maps to null and a null list stays null, so the difference between absent and
 * empty survives a round trip.
 */
using EMC.Api.Base.Models.Shared.SatelliteData.Table;
using EMC.CoreLib.Converters;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

using System;
using System.Collections.Generic;

namespace EMC.Api.Lib.Extensions.Shared
{
    /// <summary>
    /// Internal extension methods, so they are callable only from inside this assembly.
    /// </summary>
    internal static class ContainerExtensions
    {
        #region From Core to Bson
        /// <summary>
        /// Serializes through MongoDB's ToBsonDocument extension. On success errorMessages stays
        /// null. On failure bsonDocument stays null and errorMessages holds the exception message
        /// first, then a fixed description. Callers should test the returned bool rather than the
        /// out values.
        /// </summary>
        internal static bool TryToBsonDocument(this CoreLib.Data.Shared.SatelliteData.Container obj, out BsonDocument bsonDocument, out List<string> errorMessages)
        {
            // Both outs get a defined value before the try, so every return path leaves them in a
            // known state.
            errorMessages = null;
            bsonDocument = null;
            try
            {
                // Any exception thrown while mapping or serializing is caught below, so nothing
                // escapes this method.
                bsonDocument = obj.ToBsonDocument();
                return true;
            }
            catch (Exception ex)
            {
                errorMessages = new List<string>()
                {
                    ex.Message,
                    "Could't convert \"EMC.Api.Base.Models.Shared.SatelliteData.Container\" to \"MongoDB.Bson.BsonDocument\"!"
                };
            }

            return false;
        }
        #endregion ===== ===== =====

        /// <summary>
        /// Reverse direction: BsonSerializer maps the document onto the core Container. A document
        /// whose shape does not fit the class makes this return false, with the serializer's
        /// message as errorMessages[0].
        /// </summary>
        internal static bool TryToContainer(this BsonDocument obj, out CoreLib.Data.Shared.SatelliteData.Container container, out List<string> errorMessages)
        {
            errorMessages = null;
            container = null;
            try
            {
                // Deserialize is generic over the core type, so the document is always read as a
                // core Container, never as the Base model.
                container = BsonSerializer.Deserialize<EMC.CoreLib.Data.Shared.SatelliteData.Container>(obj);
                return true;
            }
            catch (Exception ex)
            {
                errorMessages = new List<string>()
                {
                    ex.Message,
                    "Could't convert \"MongoDB.Bson.BsonDocument\" to \"EMC.Api.Base.Models.Shared.SatelliteData.Container\"!"
                };
            }

            return false;
        }

        /// <summary>
        /// Each one-line converter builds a new instance of the other model from the same fields.
        /// Because obj is dereferenced directly, a null item in a list throws a
        /// NullReferenceException here.
        /// </summary>
        internal static Api.Base.Models.Shared.SatelliteData.Table.ValueConcept ToBaseValueConcept(this CoreLib.Data.Shared.SatelliteData.Table.ValueConcept obj) => new Api.Base.Models.Shared.SatelliteData.Table.ValueConcept(obj.Value, obj.Lib, obj.Id);
        internal static CoreLib.Data.Shared.SatelliteData.Table.ValueConcept ToCoreValueConcept(this Api.Base.Models.Shared.SatelliteData.Table.ValueConcept obj) => new CoreLib.Data.Shared.SatelliteData.Table.ValueConcept(obj.Value, obj.Lib, obj.Id);
        internal static Api.Base.Models.Shared.SatelliteData.Table.ValueUnit ToBaseValueUnit(this CoreLib.Data.Shared.SatelliteData.Table.ValueUnit obj) => new Api.Base.Models.Shared.SatelliteData.Table.ValueUnit(obj.Value, obj.Unit);
        internal static CoreLib.Data.Shared.SatelliteData.Table.ValueUnit ToCoreValueUnit(this Api.Base.Models.Shared.SatelliteData.Table.ValueUnit obj) => new CoreLib.Data.Shared.SatelliteData.Table.ValueUnit(obj.Value, obj.Unit);
        /// <summary>
        /// The range and both ratio kinds each carry two values and a unit, passed in the same
        /// Value1, Value2, Unit order. Swapping them would compile and silently exchange the two
        /// values.
        /// </summary>
        internal static Api.Base.Models.Shared.SatelliteData.Table.ValueRangeUnit ToBaseValueRangeUnit(this CoreLib.Data.Shared.SatelliteData.Table.ValueRangeUnit obj) => new Api.Base.Models.Shared.SatelliteData.Table.ValueRangeUnit(obj.Value1, obj.Value2, obj.Unit);
        internal static CoreLib.Data.Shared.SatelliteData.Table.ValueRangeUnit ToCoreValueRangeUnit(this Api.Base.Models.Shared.SatelliteData.Table.ValueRangeUnit obj) => new CoreLib.Data.Shared.SatelliteData.Table.ValueRangeUnit(obj.Value1, obj.Value2, obj.Unit);
        internal static Api.Base.Models.Shared.SatelliteData.Table.ValueRatioUnit ToBaseValueRatioUnit(this CoreLib.Data.Shared.SatelliteData.Table.ValueRatioUnit obj) => new Api.Base.Models.Shared.SatelliteData.Table.ValueRatioUnit(obj.Value1, obj.Value2, obj.Unit);
        internal static CoreLib.Data.Shared.SatelliteData.Table.ValueRatioUnit ToCoreValueRatioUnit(this Api.Base.Models.Shared.SatelliteData.Table.ValueRatioUnit obj) => new CoreLib.Data.Shared.SatelliteData.Table.ValueRatioUnit(obj.Value1, obj.Value2, obj.Unit);
        internal static Api.Base.Models.Shared.SatelliteData.Table.ValueRatio2Unit ToBaseValueRatio2Unit(this CoreLib.Data.Shared.SatelliteData.Table.ValueRatio2Unit obj) => new Api.Base.Models.Shared.SatelliteData.Table.ValueRatio2Unit(obj.Value1, obj.Value2, obj.Unit);
        internal static CoreLib.Data.Shared.SatelliteData.Table.ValueRatio2Unit ToCoreValueRatio2Unit(this Api.Base.Models.Shared.SatelliteData.Table.ValueRatio2Unit obj) => new CoreLib.Data.Shared.SatelliteData.Table.ValueRatio2Unit(obj.Value1, obj.Value2, obj.Unit);
        /// <summary>
        /// Maps a Base container to a core one, list by list, and keeps item order within each
        /// list.
        /// </summary>
        internal static CoreLib.Data.Shared.SatelliteData.Container ToCoreContainer(this Api.Base.Models.Shared.SatelliteData.Container obj)
        {
            if (obj == null)
            {
                return null;
            }

            // The list is created only when the source list exists. A null ValueConcepts gives
            // null, while an empty one gives a new empty list, not null.
            List<CoreLib.Data.Shared.SatelliteData.Table.ValueConcept> ValueConcepts = null;
            if (obj.ValueConcepts != null)
            {
                ValueConcepts = new List<CoreLib.Data.Shared.SatelliteData.Table.ValueConcept>();
                foreach (var itm in obj.ValueConcepts)
                {
                    ValueConcepts.Add(itm.ToCoreValueConcept());
                }
            }

            // Units follow the same null-preserving rule; the five lists are converted
            // independently, and none of them depends on another.
            List<CoreLib.Data.Shared.SatelliteData.Table.ValueUnit> ValueUnits = null;
            if (obj.ValueUnits != null)
            {
                ValueUnits = new List<CoreLib.Data.Shared.SatelliteData.Table.ValueUnit>();
                foreach (var itm in obj.ValueUnits)
                {
                    ValueUnits.Add(itm.ToCoreValueUnit());
                }
            }

            List<CoreLib.Data.Shared.SatelliteData.Table.ValueRangeUnit> ValueRangeUnits = null;
            if (obj.ValueRangeUnits != null)
            {
                ValueRangeUnits = new List<CoreLib.Data.Shared.SatelliteData.Table.ValueRangeUnit>();
                foreach (var itm in obj.ValueRangeUnits)
                {
                    ValueRangeUnits.Add(itm.ToCoreValueRangeUnit());
                }
            }

            List<CoreLib.Data.Shared.SatelliteData.Table.ValueRatioUnit> ValueRatioUnits = null;
            if (obj.ValueRatioUnits != null)
            {
                ValueRatioUnits = new List<CoreLib.Data.Shared.SatelliteData.Table.ValueRatioUnit>();
                foreach (var itm in obj.ValueRatioUnits)
                {
                    ValueRatioUnits.Add(itm.ToCoreValueRatioUnit());
                }
            }

            List<CoreLib.Data.Shared.SatelliteData.Table.ValueRatio2Unit> ValueRatio2Units = null;
            if (obj.ValueRatio2Units != null)
            {
                ValueRatio2Units = new List<CoreLib.Data.Shared.SatelliteData.Table.ValueRatio2Unit>();
                foreach (var itm in obj.ValueRatio2Units)
                {
                    ValueRatio2Units.Add(itm.ToCoreValueRatio2Unit());
                }
            }

            // The constructor takes the five lists positionally, and the order must match:
            // concepts, units, ranges, ratios, ratio2s.
            return new CoreLib.Data.Shared.SatelliteData.Container(ValueConcepts, ValueUnits, ValueRangeUnits, ValueRatioUnits, ValueRatio2Units);
        }
        /// <summary>
        /// Mirror of ToCoreContainer that maps core to Base with the same null-preserving,
        /// order-keeping rules, so converting one way and then back gives equal field values.
        /// </summary>
        internal static Api.Base.Models.Shared.SatelliteData.Container ToBaseContainer(this CoreLib.Data.Shared.SatelliteData.Container obj)
        {
            if (obj == null)
            {
                return null;
            }

            // A null source list stays null here too, so an absent list on the core side stays
            // absent for API callers.
            List<Api.Base.Models.Shared.SatelliteData.Table.ValueConcept> ValueConcepts = null;
            if (obj.ValueConcepts != null)
            {
                ValueConcepts = new List<Api.Base.Models.Shared.SatelliteData.Table.ValueConcept>();
                foreach (var itm in obj.ValueConcepts)
                {
                    ValueConcepts.Add(itm.ToBaseValueConcept());
                }
            }

            List<Api.Base.Models.Shared.SatelliteData.Table.ValueUnit> ValueUnits = null;
            if (obj.ValueUnits != null)
            {
                ValueUnits = new List<Api.Base.Models.Shared.SatelliteData.Table.ValueUnit>();
                foreach (var itm in obj.ValueUnits)
                {
                    ValueUnits.Add(itm.ToBaseValueUnit());
                }
            }

            List<Api.Base.Models.Shared.SatelliteData.Table.ValueRangeUnit> ValueRangeUnits = null;
            if (obj.ValueRangeUnits != null)
            {
                ValueRangeUnits = new List<Api.Base.Models.Shared.SatelliteData.Table.ValueRangeUnit>();
                foreach (var itm in obj.ValueRangeUnits)
                {
                    ValueRangeUnits.Add(itm.ToBaseValueRangeUnit());
                }
            }

            List<Api.Base.Models.Shared.SatelliteData.Table.ValueRatioUnit> ValueRatioUnits = null;
            if (obj.ValueRatioUnits != null)
            {
                ValueRatioUnits = new List<Api.Base.Models.Shared.SatelliteData.Table.ValueRatioUnit>();
                foreach (var itm in obj.ValueRatioUnits)
                {
                    ValueRatioUnits.Add(itm.ToBaseValueRatioUnit());
                }
            }

            List<Api.Base.Models.Shared.SatelliteData.Table.ValueRatio2Unit> ValueRatio2Units = null;
            if (obj.ValueRatio2Units != null)
            {
                ValueRatio2Units = new List<Api.Base.Models.Shared.SatelliteData.Table.ValueRatio2Unit>();
                foreach (var itm in obj.ValueRatio2Units)
                {
                    ValueRatio2Units.Add(itm.ToBaseValueRatio2Unit());
                }
            }

            // The argument order matches the core constructor call above, keeping the two
            // directions symmetric.
            return new Api.Base.Models.Shared.SatelliteData.Container(ValueConcepts, ValueUnits, ValueRangeUnits, ValueRatioUnits, ValueRatio2Units);
        }
    }
}
