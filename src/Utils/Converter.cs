/*
 * Maps between API-side EMCElement objects and stored EMCRecord objects in both directions, one at
 * a time or in batches. Incoming elements have their string ids parsed into EMCId values. Any
 * satellite container or JSON payload on them is packed into a BSON document, and a ParsingPromt
 * records which value slots are filled. Outgoing records are unwrapped back, and their BSON is
 * decoded into a satellite container chosen by element type. The batch path first gives fresh ids
 * to elements carrying a TreeHelper and wires their root, header, start and parent links, then
 * converts each element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EMC.Api.Base.Models;
using EMC.Api.Base.Models.Enums;
using EMC.CoreLib.Data;
using EMC.CoreLib.Data.Enums;
using EMC.CoreLib.Data.Enums.Promts;
using EMC.CoreLib.Utils;
using EMC.Api.Lib.Extensions.Shared;
using EMC.Api.Lib.Models;
using MongoDB.Bson.Serialization;
using MongoDB.Bson;
using EMC.CoreLib.Data.Shared.SatelliteData;

namespace EMC.Api.Lib.Utils
{
	internal static class Converter
	{
		#region Конвертация Enum
		/// <summary>
		/// Each enum pair is converted by a plain cast on the underlying number, so the pairs must
		/// keep matching numeric values; a value missing from the target enum passes through
		/// unchecked.
		/// </summary>
		internal static EMCDataStatus Convert(ElementStatus status) => (EMCDataStatus)status;
		internal static EMCDataType Convert(ElementType status) => (EMCDataType)status;

		internal static ElementStatus Convert(EMCDataStatus status) => (ElementStatus)status;
		internal static ElementType Convert(EMCDataType status) => (ElementType)status;
		#endregion
		#region Конвертация из Api в EMCRecord 
		/// <summary>
		/// Id, EndId, HeaderId and RootId must parse and StartId must pass its nullable parse, or
		/// an ArgumentException is thrown; a ParentId that fails to parse just becomes null
		/// instead.
		/// </summary>
		internal static EMCRecord Convert(EMCElement eMCElement)
		{
			if (eMCElement.Id.TryParseEMCId(out var id) &&
				eMCElement.StartId.TryParseEMCIdNullable(out var startId) &&
				eMCElement.EndId.TryParseEMCId(out var endId) &&
				eMCElement.HeaderId.TryParseEMCId(out var headerId) &&
				eMCElement.RootId.TryParseEMCId(out var rootId))
			{
				EMCId? parentId = null;

				if (eMCElement.ParentId.TryParseEMCIdNullable(out var tempParId))
				{
					parentId = tempParId;
				}
				// A missing CancellationTime is stored as EMCRecord.CancellationTimeMax; BsonValue
				// starts null and is filled below.
				var emcRecord = new EMCRecord()
				{
					ParentId = parentId,
					EndId = endId,
					Id = id,
					AdditionalStatus = EMCRecordAdditionalStatus.None,
					BsonValue = null,
					CancellationTime = eMCElement.CancellationTime ?? EMCRecord.CancellationTimeMax,
					CreationTime = eMCElement.CreationTime,
					ClinicId = eMCElement.ClinicId,
					DepartmentId = eMCElement.DepartmentId,
					DoctorId = eMCElement.DoctorId,
					HeaderId = headerId,
					Level = eMCElement.Level,
					PatientId = eMCElement.PatientId,
					RootId = rootId,
					StartId = startId,
					Status = eMCElement.Status,
					Type = eMCElement.Type,
					Value = eMCElement.Value,
					ValueA = eMCElement.ValueA,
					ValueB = eMCElement.ValueB,
					ValueC = eMCElement.ValueC,
					ValueD = eMCElement.ValueD,
				};
				// Set only when a satellite container really became a BSON document; it later
				// decides the BSON flag of the ParsingPromt.
				var bsonConverted = false;



				// Protocol takes its document from ProtocolSatelliteData, while SubProtocol and
				// UserData take theirs from SatelliteData; other types, and a null or failed
				// conversion, leave BsonValue null.
				switch (Convert(eMCElement.Type))
				{
					case ElementType.Protocol when eMCElement.ProtocolSatelliteData is not null:
						var container = eMCElement.ProtocolSatelliteData.ToCoreProtocolContainer();
						if (container is not null)
						{
							if (bsonConverted = container.TryToBsonDocument(out var bsonDoc, out var listErrors))
							{
								emcRecord.BsonValue = bsonDoc;
							}
							else
							{
								// Conversion errors are only written to the console, and the
								// record is still returned without the satellite document.
								string message = string.Empty;
								listErrors.ForEach(x => message += $"{x}\n");
								System.Console.WriteLine(message);
							}
						}
						break;

					case ElementType.SubProtocol:
					case ElementType.UserData:
						if (eMCElement.SatelliteData is not null)
						{
							var contSrc = eMCElement.SatelliteData.ToCoreContainer();
							if (contSrc is not null)
							{
								if (bsonConverted = contSrc.TryToBsonDocument(out var bsonDoc, out var listErrors))
								{
									emcRecord.BsonValue = bsonDoc;
								}
								else
								{
									string message = string.Empty;
									listErrors.ForEach(x => message += $"{x}\n");
									System.Console.WriteLine(message);
								}
							}

						}
						break;
				}
				// DataForJson is a fallback, serialized under its runtime type only when no
				// satellite document was produced, so a converted container wins over it.
				if (eMCElement.DataForJson is not null && emcRecord.BsonValue == null)
				{
					emcRecord.BsonValue = eMCElement.DataForJson.ToBsonDocument(eMCElement.DataForJson.GetType());
				}


				// The text flag follows TextValue, not Value, and the BSON flag is set either by a
				// converted container or by any DataForJson. For example, a Protocol element with
				// no ProtocolSatelliteData but with DataForJson set gets its BsonValue from
				// DataForJson and the BSON flag Using.
				emcRecord.ParsingPromt = new ParsingPromt(eMCElement.TextValue is null ? ValueContentType.NotUsing : ValueContentType.Using
					, bsonConverted ? BsonContentType.Using : eMCElement.DataForJson is not null ? BsonContentType.Using : BsonContentType.NotUsing
					, eMCElement.ValueA.HasValue ? ValueAContentType.Using : ValueAContentType.NotUsing
					, eMCElement.ValueB.HasValue ? ValueBContentType.Using : ValueBContentType.NotUsing
					, eMCElement.ValueC.HasValue ? ValueCContentType.Using : ValueCContentType.NotUsing
					, eMCElement.ValueD.HasValue ? ValueDContentType.Using : ValueDContentType.NotUsing);

				return emcRecord;
			}
			else
			{
				throw new ArgumentException($"Некорректные данные для конвертации EMCElement в EMCRecord:" +
					$" не удалось сконвертировать в EMCId один из переданных I; id: {eMCElement.Id}");
			}
		}
		#endregion
		#region Конвертация EMCRecord -> EMCElement

		/// <summary>
		/// EMCId values are unwrapped to their inner values, and ParentId and StartId become null
		/// when absent. ParsingPromt is not read; the satellite container is rebuilt from BsonValue
		/// according to element type.
		/// </summary>
		internal static EMCElement Convert(EMCRecord record)
		{

			EMCElement eMCElement = new()
			{
				ParentId = record.ParentId.HasValue ? record.ParentId.Value.Value : null,
				EndId = record.EndId.Value,
				Id = record.Id.Value,
				CancellationTime = record.CancellationTime,
				CreationTime = record.CreationTime,
				ClinicId = record.ClinicId,
				DepartmentId = record.DepartmentId,
				DoctorId = record.DoctorId,
				HeaderId = record.HeaderId.Value,
				Level = record.Level,
				PatientId = record.PatientId,
				RootId = record.RootId.Value,
				StartId = record.StartId.HasValue ? record.StartId.Value.Value : null,
				Status = record.Status,
				Type = record.Type,
				Value = record.Value,
				ValueA = record.ValueA,
				ValueB = record.ValueB,
				ValueC = record.ValueC,
				ValueD = record.ValueD,
			};

			if (record.BsonValue != null)
			{
				switch (Convert(eMCElement.Type))
				{
					case ElementType.Protocol:
						// A document that fails to decode is reported on the console and leaves
						// ProtocolSatelliteData unset, without throwing.
						if (record.BsonValue.TryToProtocolContainer(out var serialized, out var listErrors))
						{
							eMCElement.ProtocolSatelliteData = serialized.ToBaseProtocolContainer();
						}
						else
						{
							string message = string.Empty;
							listErrors.ForEach(x => message += $"{x}\n");
							System.Console.WriteLine(message);
						}
						break;

					case ElementType.SubProtocol:
					case ElementType.UserData:
						if (record.BsonValue.TryToContainer(out var cont, out var listError))
						{
							eMCElement.SatelliteData = cont.ToBaseContainer();
						}
						else
						{
							string message = string.Empty;
							listError.ForEach(x => message += $"{x}\n");
							System.Console.WriteLine(message);
						}
						break;
				}
			}
			return eMCElement;
		}
		/// <summary>
		/// Same mapping as the non-generic overload, except that the stored document is also
		/// deserialized into T and handed to SetDataForJson.
		/// </summary>
		internal static EMCElement Convert<T>(EMCRecord record) where T : class
		{

			EMCElement eMCElement = new()
			{
				ParentId = record.ParentId.HasValue ? record.ParentId.Value.Value : null,
				EndId = record.EndId.Value,
				Id = record.Id.Value,
				CancellationTime = record.CancellationTime,
				CreationTime = record.CreationTime,
				ClinicId = record.ClinicId,
				DepartmentId = record.DepartmentId,
				DoctorId = record.DoctorId,
				HeaderId = record.HeaderId.Value,
				Level = record.Level,
				PatientId = record.PatientId,
				RootId = record.RootId.Value,
				StartId = record.StartId.HasValue ? record.StartId.Value.Value : null,
				Status = record.Status,
				Type = record.Type,
				Value = record.Value,
				ValueA = record.ValueA,
				ValueB = record.ValueB,
				ValueC = record.ValueC,
				ValueD = record.ValueD,
			};

			if (record.BsonValue != null)
			{
				switch (Convert(eMCElement.Type))
				{
					case ElementType.Protocol:
						if (record.BsonValue.TryToProtocolContainer(out var serialized, out var listErrors))
						{
							eMCElement.ProtocolSatelliteData = serialized.ToBaseProtocolContainer();
						}
						else
						{
							string message = string.Empty;
							listErrors.ForEach(x => message += $"{x}\n");
							System.Console.WriteLine(message);
						}
						break;

					case ElementType.SubProtocol:
					case ElementType.UserData:
						if (record.BsonValue.TryToContainer(out var cont, out var listError))
						{
							eMCElement.SatelliteData = cont.ToBaseContainer();
						}
						else
						{
							string message = string.Empty;
							listError.ForEach(x => message += $"{x}\n");
							System.Console.WriteLine(message);
						}
						break;
				}
			}
			// Runs for every type that has a stored document, not just the three with satellite containers.
			if (record.BsonValue != null)
				eMCElement.SetDataForJson(BsonSerializer.Deserialize<T>(record.BsonValue));
			return eMCElement;
		}
		#endregion
		#region Пакетная конвертация
		/// <summary>
		/// Resolves in-batch links between new elements before converting them in input order; one
		/// element whose ids still fail to parse throws and aborts the whole batch.
		/// </summary>
		internal static List<EMCRecord> Convert(IEnumerable<EMCElement> elements)
		{
			var emcRecords = new List<EMCRecord>(elements.Count());
			/* Попробуем заполнить id, для тех, кого пользователь не стал заполнять. Вполне возможно, что составной тип будет не в конце пакета команд, поэтому,
			 * обращаться к ним не по ссылке равносильно указателю на адрес переменной в C# -> станет непонятно, что это: новая структура или копия
			 */
			var treeElements = elements.Where(e => e.TreeHelper is not null);
			foreach (var e in treeElements)
			{
				// Every element with a TreeHelper gets a new Guid id, replacing any id it was sent
				// with, so the pointer links below resolve to these fresh ids.
				e.Id = Guid.NewGuid().ToString();
			}
			var roots = treeElements.Where(e => e.TreeHelper.IsRoot);
			var headers = treeElements.Where(e => e.TreeHelper.IsHeader);
			// Links are matched by comparing an element's pointer with another element's
			// SelfPointer; root and header ids come only from elements flagged IsRoot or IsHeader,
			// while start and parent links may point at any tree element.
			foreach (var root in roots)
			{
				foreach (var ne in treeElements.Where(fr => fr.TreeHelper.RootPointer == root.TreeHelper.SelfPointer))  // По идее, в Root будут лежать все элементы в пакете => Заполни им RootId
				{
					ne.RootId = root.Id;
				}
			}
			foreach (var header in headers)
			{
				foreach (var ne in treeElements.Where(fr => fr.TreeHelper.HeaderPointer == header.TreeHelper.SelfPointer))
				{
					ne.HeaderId = header.Id;
				}
			}
			// If several tree elements share a SelfPointer, each pass assigns repeatedly and the
			// last match in input order wins.
			foreach (var nstart in treeElements)
			{
				foreach (var ne in treeElements.Where(fr => fr.TreeHelper.StartPointer == nstart.TreeHelper.SelfPointer))
				{
					ne.StartId = nstart.Id;
				}
			}
			foreach (var npar in treeElements)
			{
				foreach (var ne in treeElements.Where(fr => fr.TreeHelper.ParentPointer == npar.TreeHelper.SelfPointer))
				{
					ne.ParentId = npar.Id;
				}
			}
			// Elements without a TreeHelper keep their ids as sent, so they must already carry
			// parseable ids.
			foreach (var element in elements)
			{
				emcRecords.Add(Convert(element));
			}
			return emcRecords;
		}
		/// <summary>
		/// Uses the non-generic overload, so DataForJson is never set here, and the output keeps
		/// the input order.
		/// </summary>
		internal static List<EMCElement> Convert(IEnumerable<EMCRecord> records)
		{
			List<EMCElement> elements = new (records.Count());
			foreach (var record in records)
			{
				elements.Add(Convert(record));
			}
			return elements;
		}
		#endregion
	}
}
