/*
 * Builds a reader and writer pair from a Tarantool and a MongoDB connection string by calling
 * EMCFactory.Create and wrapping its first two results in Reader and Writer. The third result is
 * discarded.
 */
using EMC.Api.Base.Interfaces;
using EMC.Api.Lib.Services;
using EMC.CoreLib.Services;
using EMC.CoreLib.Services.Interfaces;
using Microsoft.Extensions.Logging;

namespace EMC.Api.Lib.Init
{
    public static class Factory
    {
        public static (IReader, IWriter) Create(
            string tarantoolCnnStr,
            string mongoDbCnnStr,
            bool useMetrics = false,
            ILoggerFactory loggerFactory = null)
        {
            (IEMCReader emcReader, IEMCWriter emcWriter, _) = EMCFactory.Create(tarantoolCnnStr, mongoDbCnnStr, useMetrics, loggerFactory);
            
            // Each wrapper keeps the core object it is given and calls it on every request.
            return (new Reader(emcReader), new Writer(emcWriter));
        }
    }
}
