// Stand-in for the UMKBCoreAPI package (the maker's, served by no registry): only the members that
// EMC.Api.Lib calls.
namespace UMKBCoreAPI.Interfaces
{
    /// <summary>
    /// An entity of a reference library: the library number and the id within it.
    /// </summary>
    public interface ILibId
    {
        uint Lib { get; }

        uint Id { get; }
    }

    public class LibId : ILibId
    {
        public uint Lib { get; set; }

        public uint Id { get; set; }
    }
}

namespace UMKBCoreAPI.Common
{
    public static class Converters
    {
        /// <summary>
        /// Folds a library number and an id into one ulong, the library in the high half.
        /// </summary>
        public static ulong GetLongID(uint lib, uint id) => ((ulong)lib << 32) | id;
    }
}

namespace UMKBCoreAPI.Models.Api.Responses
{
    public class Alert
    {
        public string Message { get; set; }

        public string Code { get; set; }

        public static Alert GetOk(string message, string code) => new Alert { Message = message, Code = code };
    }
}
