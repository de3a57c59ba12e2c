/*
 * Converts the ProtocolContainer, which holds visual data: image categories and pick-outs, each
 * with image layers and annotations made of segmentations and a bounding box. The Try methods wrap
 * BSON serialization with the same contract as the Container ones: a bool result, plus error
 * messages instead of an exception. The CoreToBase and BaseToCore regions mirror each other. Each
 * walks VisualData down to its categories and pick-outs, then to image data and annotations, then
 * to segmentations and boxes, copying fields one for one. Only the top-level container and its
 * VisualDatas list are null-guarded; below that, each list and each Box must be non-null.
 */
using EMC.Api.Base.Models.Shared.SatelliteData;
using EMC.Api.Base.Models.Shared.SatelliteData.Visual;
using EMC.Api.Base.Models.Shared.SatelliteData.Visual.Shared;
using EMC.CoreLib.Converters;

using MongoDB.Bson;
using MongoDB.Bson.Serialization;

using System;
using System.Collections.Generic;

namespace EMC.Api.Lib.Extensions.Shared
{
    /// <summary>
    /// Holds TryToBsonDocument under the same name as the Container version; C# picks the overload
    /// from the static type of the receiver.
    /// </summary>
    internal static class ProtocolContainerExtensions
    {
        /// <summary>
        /// Serializes the core ProtocolContainer through MongoDB's class mapping. Success returns
        /// true with errorMessages null. Failure returns false with bsonDocument null and the
        /// exception message first in the list.
        /// </summary>
        internal static bool TryToBsonDocument(this CoreLib.Data.Shared.SatelliteData.ProtocolContainer obj, out BsonDocument bsonDocument, out List<string> errorMessages)
        {
            errorMessages = null;
            bsonDocument = null;
            try
            {
                bsonDocument = obj.ToBsonDocument();
                return true;
            }
            catch (Exception ex)
            {
                errorMessages = new List<string>()
                {
                    ex.Message,
                    "Could't convert \"EMC.Api.Base.Models.Shared.SatelliteData.ProtocolContainer\" to \"MongoDB.Bson.BsonDocument\"!"
                };
            }

            return false;
        }

        /// <summary>
        /// Reads a BSON document as a core ProtocolContainer. When deserialization throws, the
        /// result is false, container stays null and errorMessages[0] carries the serializer's
        /// message.
        /// </summary>
        internal static bool TryToProtocolContainer(this BsonDocument obj, out CoreLib.Data.Shared.SatelliteData.ProtocolContainer container, out List<string> errorMessages)
        {
            errorMessages = null;
            container = null;
            try
            {
                container = BsonSerializer.Deserialize<EMC.CoreLib.Data.Shared.SatelliteData.ProtocolContainer>(obj);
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

        #region CoreToBase
        /// <summary>
        /// Builds new category and pick-out lists and keeps their input order. Empty inputs give
        /// empty lists, but a null Categories or PickOuts throws, because there is no guard like
        /// the one at container level.
        /// </summary>
        internal static Api.Base.Models.Shared.SatelliteData.Visual.VisualData ToBaseVisualData(this CoreLib.Data.Shared.SatelliteData.Visual.VisualData obj)
        {
            List<Categori> categories = new List<Categori>();
            foreach (var itm in obj.Categories)
            {
                categories.Add(itm.ToBaseCategori());
            }
            // Pick-outs are converted after categories, and each one recurses into its image
            // layers and annotations.
            List<PickOut> pickOuts = new List<PickOut>();
            foreach (var itm in obj.PickOuts)
            {
                pickOuts.Add(itm.ToBasePickOut());
            }

            return new Api.Base.Models.Shared.SatelliteData.Visual.VisualData(obj.PathToOrigin, categories, pickOuts);
        }

        /// <summary>
        /// A category is copied as its Lib, Id and Name triple, unchanged.
        /// </summary>
        internal static Api.Base.Models.Shared.SatelliteData.Visual.Shared.Categori ToBaseCategori(this CoreLib.Data.Shared.SatelliteData.Visual.Shared.Categori obj) => new Api.Base.Models.Shared.SatelliteData.Visual.Shared.Categori(obj.Lib, obj.Id, obj.Name);
        /// <summary>
        /// Both ImageDatas and Anotations are iterated without a null check, so each must be at
        /// least an empty list.
        /// </summary>
        internal static Api.Base.Models.Shared.SatelliteData.Visual.Shared.PickOut ToBasePickOut(this CoreLib.Data.Shared.SatelliteData.Visual.Shared.PickOut obj)
        {
            List<ImageData> imageDatas = new List<ImageData>();
            foreach (var itm in obj.ImageDatas)
            {
                imageDatas.Add(itm.ToBaseImageData());
            }
            List<Anotation> anotations = new List<Anotation>();
            foreach (var itm in obj.Anotations)
            {
                anotations.Add(itm.ToBaseAnotation());
            }

            return new Api.Base.Models.Shared.SatelliteData.Visual.Shared.PickOut(obj.Serial, obj.SerialName, imageDatas, anotations);
        }

        /// <summary>
        /// Layer, size and name are copied as given; width and height are not validated.
        /// </summary>
        internal static Api.Base.Models.Shared.SatelliteData.Visual.Shared.ImageData ToBaseImageData(this CoreLib.Data.Shared.SatelliteData.Visual.Shared.ImageData obj) => new Api.Base.Models.Shared.SatelliteData.Visual.Shared.ImageData(obj.Layer, obj.Width, obj.Height, obj.Name);

        /// <summary>
        /// Segmentations and Box must be non-null.
        /// </summary>
        internal static Api.Base.Models.Shared.SatelliteData.Visual.Shared.Anotation ToBaseAnotation(this CoreLib.Data.Shared.SatelliteData.Visual.Shared.Anotation obj)
        {
            // Each segmentation is converted in order, and the Box goes through ToBaseBox. Area is
            // passed through as stored, not recomputed from the box.
            List<Segmentation> segmentations = new List<Segmentation>();
            foreach (var itm in obj.Segmentations)
            {
                segmentations.Add(itm.ToBaseSegmentation());
            }

            // IsScrowd, Layer and CategoryIndex are copied unchanged, so CategoryIndex keeps
            // whatever meaning it has against the categories list.
            return new Api.Base.Models.Shared.SatelliteData.Visual.Shared.Anotation(obj.Id, obj.IsScrowd, obj.Layer, obj.CategoryIndex, segmentations, obj.Box.ToBaseBox(), obj.Area);
        }

        /// <summary>
        /// A segmentation's Count, X and Y are copied as they are.
        /// </summary>
        internal static Api.Base.Models.Shared.SatelliteData.Visual.Shared.Segmentation ToBaseSegmentation(this CoreLib.Data.Shared.SatelliteData.Visual.Shared.Segmentation obj) => new Api.Base.Models.Shared.SatelliteData.Visual.Shared.Segmentation(obj.Count, obj.X, obj.Y);

        /// <summary>
        /// The box keeps its top-left corner plus width and height, not two corners.
        /// </summary>
        internal static Api.Base.Models.Shared.SatelliteData.Visual.Shared.Box ToBaseBox(this CoreLib.Data.Shared.SatelliteData.Visual.Shared.Box obj) => new Api.Base.Models.Shared.SatelliteData.Visual.Shared.Box(obj.TopLeftX, obj.TopLeftY, obj.Width, obj.Height);
        #endregion
        #region BaseToCore
        /// <summary>
        /// Mirror of ToBaseVisualData from Base to core, with the same rule that the nested lists
        /// must be non-null.
        /// </summary>
        internal static CoreLib.Data.Shared.SatelliteData.Visual.VisualData ToCoreVisualData(this Api.Base.Models.Shared.SatelliteData.Visual.VisualData obj)
        {
            List<CoreLib.Data.Shared.SatelliteData.Visual.Shared.Categori> categories = new List<CoreLib.Data.Shared.SatelliteData.Visual.Shared.Categori>();
            foreach (var itm in obj.Categories)
            {
                categories.Add(itm.ToCoreCategori());
            }

            List<CoreLib.Data.Shared.SatelliteData.Visual.Shared.PickOut> pickOuts = new List<CoreLib.Data.Shared.SatelliteData.Visual.Shared.PickOut>();
            foreach (var itm in obj.PickOuts)
            {
                pickOuts.Add(itm.ToCorePickOut());
            }

            return new CoreLib.Data.Shared.SatelliteData.Visual.VisualData(obj.PathToOrigin, categories, pickOuts);
        }

        internal static CoreLib.Data.Shared.SatelliteData.Visual.Shared.Categori ToCoreCategori(this Api.Base.Models.Shared.SatelliteData.Visual.Shared.Categori obj) => new CoreLib.Data.Shared.SatelliteData.Visual.Shared.Categori(obj.Lib, obj.Id, obj.Name);
        /// <summary>
        /// Mirror of ToBasePickOut: image layers first, then annotations, both iterated without
        /// null checks.
        /// </summary>
        internal static CoreLib.Data.Shared.SatelliteData.Visual.Shared.PickOut ToCorePickOut(this Api.Base.Models.Shared.SatelliteData.Visual.Shared.PickOut obj)
        {
            List<CoreLib.Data.Shared.SatelliteData.Visual.Shared.ImageData> imageDatas = new List<CoreLib.Data.Shared.SatelliteData.Visual.Shared.ImageData>();
            foreach (var itm in obj.ImageDatas)
            {
                imageDatas.Add(itm.ToCoreImageData());
            }
            List<CoreLib.Data.Shared.SatelliteData.Visual.Shared.Anotation> anotations = new List<CoreLib.Data.Shared.SatelliteData.Visual.Shared.Anotation>();
            foreach (var itm in obj.Anotations)
            {
                anotations.Add(itm.ToCoreAnotation());
            }

            return new CoreLib.Data.Shared.SatelliteData.Visual.Shared.PickOut(obj.Serial, obj.SerialName, imageDatas, anotations);
        }

        internal static CoreLib.Data.Shared.SatelliteData.Visual.Shared.ImageData ToCoreImageData(this Api.Base.Models.Shared.SatelliteData.Visual.Shared.ImageData obj) => new CoreLib.Data.Shared.SatelliteData.Visual.Shared.ImageData(obj.Layer, obj.Width, obj.Height, obj.Name);

        /// <summary>
        /// Like ToBaseAnotation, it needs non-null Segmentations and Box, since both are
        /// dereferenced directly.
        /// </summary>
        internal static CoreLib.Data.Shared.SatelliteData.Visual.Shared.Anotation ToCoreAnotation(this Api.Base.Models.Shared.SatelliteData.Visual.Shared.Anotation obj)
        {
            List<CoreLib.Data.Shared.SatelliteData.Visual.Shared.Segmentation> segmentations = new List<CoreLib.Data.Shared.SatelliteData.Visual.Shared.Segmentation>();
            foreach (var itm in obj.Segmentations)
            {
                segmentations.Add(itm.ToCoreSegmentation());
            }

            return new CoreLib.Data.Shared.SatelliteData.Visual.Shared.Anotation(obj.Id, obj.IsScrowd, obj.Layer, obj.CategoryIndex, segmentations, obj.Box.ToCoreBox(), obj.Area);
        }

        /// <summary>
        /// The segmentation fields map positionally as Count, X, Y, matching the core constructor.
        /// </summary>
        internal static CoreLib.Data.Shared.SatelliteData.Visual.Shared.Segmentation ToCoreSegmentation(this Api.Base.Models.Shared.SatelliteData.Visual.Shared.Segmentation obj) => new CoreLib.Data.Shared.SatelliteData.Visual.Shared.Segmentation(obj.Count, obj.X, obj.Y);
        
        /// <summary>
        /// The box fields pass in TopLeftX, TopLeftY, Width, Height order on both sides.
        /// </summary>
        internal static CoreLib.Data.Shared.SatelliteData.Visual.Shared.Box ToCoreBox(this Api.Base.Models.Shared.SatelliteData.Visual.Shared.Box obj) => new CoreLib.Data.Shared.SatelliteData.Visual.Shared.Box(obj.TopLeftX, obj.TopLeftY, obj.Width, obj.Height);
        #endregion

        /// <summary>
        /// A null container gives null, and a null VisualDatas list stays null. These are the only
        /// null guards in the protocol conversion chain.
        /// </summary>
        internal static CoreLib.Data.Shared.SatelliteData.ProtocolContainer ToCoreProtocolContainer(this Api.Base.Models.Shared.SatelliteData.ProtocolContainer obj)
        {
            if (obj == null)
            {
                return null;
            }

            // Each visual data item recurses through ToCoreVisualData, so one null nested list
            // anywhere throws out of this whole call.
            List<CoreLib.Data.Shared.SatelliteData.Visual.VisualData> VisualDatas = null;
            if (obj.VisualDatas != null)
            {
                VisualDatas = new List<CoreLib.Data.Shared.SatelliteData.Visual.VisualData>();
                foreach (var itm in obj.VisualDatas)
                {
                    VisualDatas.Add(itm.ToCoreVisualData());
                }
            }

            return new CoreLib.Data.Shared.SatelliteData.ProtocolContainer(VisualDatas);
        }

        /// <summary>
        /// Core to Base counterpart, with the same top-level null handling as
        /// ToCoreProtocolContainer.
        /// </summary>
        internal static Api.Base.Models.Shared.SatelliteData.ProtocolContainer ToBaseProtocolContainer(this CoreLib.Data.Shared.SatelliteData.ProtocolContainer obj)
        {

            if (obj == null)
            {
                return null;
            }

            // VisualDatas keeps the null-versus-empty distinction, just like the lists in the
            // plain Container conversion.
            List<Api.Base.Models.Shared.SatelliteData.Visual.VisualData> VisualDatas = null;
            if (obj.VisualDatas != null)
            {
                VisualDatas = new List<Api.Base.Models.Shared.SatelliteData.Visual.VisualData>();
                foreach (var itm in obj.VisualDatas)
                {
                    VisualDatas.Add(itm.ToBaseVisualData());
                }
            }

            // The result wraps only the converted visual data; the protocol container has no other
            // list to carry.
            return new Api.Base.Models.Shared.SatelliteData.ProtocolContainer(VisualDatas);
        }
    }
}
