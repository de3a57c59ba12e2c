// Stand-in for the EMC.CoreLib package (the maker's core store, served by no registry): the record
// type, its id, enums and filter, and id parsing, with the members that EMC.Api.Lib calls.
using EMC.CoreLib.Data;
using EMC.CoreLib.Data.Enums;
using EMC.CoreLib.Data.Enums.Promts;
using MongoDB.Bson;
using System;
using System.Collections.Generic;

namespace EMC.CoreLib.Data
{
    /// <summary>
    /// A record id: a Guid, or a path of numbers written with dots. Two ids are equal when their
    /// values are.
    /// </summary>
    public readonly record struct EMCId
    {
        public EMCId(Guid guid)
        {
            this.Value = guid.ToString();
        }

        public EMCId(ulong[] path)
        {
            this.Value = string.Join(".", path);
        }

        public string Value { get; }
    }

    public class EMCRecord
    {
        /// <summary>
        /// The cancellation time of a record that is not cancelled.
        /// </summary>
        public static readonly DateTime CancellationTimeMax = DateTime.MaxValue;

        public EMCId Id { get; set; }

        public EMCId? ParentId { get; set; }

        public EMCId RootId { get; set; }

        public EMCId HeaderId { get; set; }

        public EMCId? StartId { get; set; }

        public EMCId EndId { get; set; }

        public ulong PatientId { get; set; }

        public ulong? DoctorId { get; set; }

        public ulong? ClinicId { get; set; }

        public ulong? DepartmentId { get; set; }

        public DateTime CreationTime { get; set; }

        public DateTime CancellationTime { get; set; }

        public EMCDataStatus Status { get; set; }

        public EMCRecordAdditionalStatus AdditionalStatus { get; set; }

        public EMCDataType Type { get; set; }

        public ulong? Level { get; set; }

        public double? ValueA { get; set; }

        public double? ValueB { get; set; }

        public double? ValueC { get; set; }

        public double? ValueD { get; set; }

        public byte[] Value { get; set; }

        public BsonDocument BsonValue { get; set; }

        public ParsingPromt ParsingPromt { get; set; }
    }

    /// <summary>
    /// Which value slots of a record carry content.
    /// </summary>
    public record ParsingPromt(ValueContentType Value, BsonContentType Bson, ValueAContentType ValueA, ValueBContentType ValueB, ValueCContentType ValueC, ValueDContentType ValueD);
}

namespace EMC.CoreLib.Data.Enums
{
    /// <summary>
    /// Numbered from 1, as the API ElementType.
    /// </summary>
    public enum EMCDataType
    {
        PROTOCOL = 1,
        SUBPROTOCOL = 2,
        USERDATA = 3,
    }

    /// <summary>
    /// Numbered from 1, so a record's default 0 is a plain, actual record.
    /// </summary>
    public enum EMCDataStatus
    {
        REPLACED = 1,
    }

    public enum EMCRecordAdditionalStatus
    {
        None,
    }
}

namespace EMC.CoreLib.Data.Enums.Promts
{
    public enum ValueContentType { NotUsing, Using }

    public enum BsonContentType { NotUsing, Using }

    public enum ValueAContentType { NotUsing, Using }

    public enum ValueBContentType { NotUsing, Using }

    public enum ValueCContentType { NotUsing, Using }

    public enum ValueDContentType { NotUsing, Using }
}

namespace EMC.CoreLib.Converters
{
    // EMC.Api.Lib's satellite data extensions import this namespace; they call nothing in it.
}

namespace EMC.CoreLib.Models
{
    /// <summary>
    /// Criteria of a filtered read; a null criterion is not applied.
    /// </summary>
    public class Filter
    {
        public HashSet<EMCId> HeadersIds { get; set; }

        public HashSet<ulong> PatientIds { get; set; }

        public DateTime? From { get; set; }

        public DateTime? To { get; set; }

        public List<string> StartIds { get; set; }

        public List<string> EndIds { get; set; }

        public HashSet<ulong?> DepatmentsIds { get; set; }

        public HashSet<ulong?> ClinicIds { get; set; }
    }
}

namespace EMC.CoreLib.Utils
{
    public static class Converter
    {
        public static EMCId Convert(string id)
        {
            if (!id.TryParseEMCId(out var emcId))
                throw new ArgumentException($"Некорректный идентификатор [{id}]!");
            return emcId;
        }
    }

    public static class EMCIdExtensions
    {
        /// <summary>
        /// Parses a Guid, or numbers separated by dots.
        /// </summary>
        public static bool TryParseEMCId(this string value, out EMCId id)
        {
            id = default;
            if (Guid.TryParse(value, out var guid))
            {
                id = new EMCId(guid);
                return true;
            }
            if (string.IsNullOrEmpty(value))
                return false;
            var parts = value.Split('.');
            var path = new ulong[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!ulong.TryParse(parts[i], out path[i]))
                    return false;
            }
            id = new EMCId(path);
            return true;
        }

        /// <summary>
        /// Null or empty is a valid absent id; anything else must parse.
        /// </summary>
        public static bool TryParseEMCIdNullable(this string value, out EMCId? id)
        {
            id = null;
            if (string.IsNullOrEmpty(value))
                return true;
            if (!value.TryParseEMCId(out var parsed))
                return false;
            id = parsed;
            return true;
        }
    }
}
