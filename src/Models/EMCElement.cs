/*
 * Holds one record as the API passes it in and out, as a flat set of properties. It carries string
 * and numeric identifiers, times, a status and a type, up to four optional numbers, raw bytes or
 * text, and two satellite containers. Status and Type are written to JSON as enum names through
 * StringEnumConverter rather than as numbers. DataForJson can be set only through the two
 * SetDataForJson overloads.
 */
using EMC.Api.Base.Models;
using EMC.Api.Base.Models.Shared.SatelliteData;
using EMC.CoreLib.Data;
using EMC.CoreLib.Data.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace EMC.Api.Lib.Models
{
    public class EMCElement
    {
        public EMCTreeHelper TreeHelper { get; set; }

        public string StartId { get; set; }

        public string EndId { get; set; }

        public string Id { get; set; }

        public string ParentId { get; set; }

        public string RootId { get; set; }

        public string HeaderId { get; set; }

        public ulong PatientId { get; set; }

        public ulong? DoctorId { get; set; }

        public ulong? ClinicId { get; set; }

        public ulong? DepartmentId { get; set; }

        public DateTime CreationTime { get; set; }

        public DateTime? CancellationTime { get; set; }

        [JsonConverter(typeof (StringEnumConverter))]
        public EMCDataStatus Status { get; set; }

        [JsonConverter(typeof (StringEnumConverter))]
        public EMCDataType Type { get; set; }

        public ulong? Level { get; set; }

        public double? ValueA { get; set; }

        public double? ValueB { get; set; }

        public double? ValueC { get; set; }

        public double? ValueD { get; set; }

        public byte[] Value { get; set; }

        public string TextValue { get; set; }

        public Container SatelliteData { get; set; }

        public ProtocolContainer ProtocolSatelliteData { get; set; }

        public object DataForJson { get; private set; }

        /// <summary>
        /// Stores the reference as given. The class constraint keeps value types out of this public
        /// overload.
        /// </summary>
        public void SetDataForJson<T>(T data) where T : class
        {
            this.DataForJson = data;
        }

        /// <summary>
        /// T plays no part in this overload, and the string itself is stored. Only code in this
        /// assembly can call it.
        /// </summary>
        internal void SetDataForJson<T>(string data)
        {
            this.DataForJson = data;
        }

        public EMCElement()
        {
        }
    }
}
