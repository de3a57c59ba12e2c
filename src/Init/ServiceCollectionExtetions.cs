/*
 * Registers Reader and Writer as singleton services for IReader and IWriter, and returns the same
 * collection so that calls can be chained.
 */
using EMC.Api.Base.Interfaces;
using EMC.Api.Lib;
using EMC.Api.Lib.Services;
using Microsoft.Extensions.DependencyInjection;

namespace EMC.Api.Lib.Init
{
    public static class ServiceCollectionExtetions
    {
        public static IServiceCollection AddEMCApiServices(
            this IServiceCollection services)
        {
            // Reader's only constructor takes an IEMCReader, so the container must be able to
            // resolve one.
            services.AddSingleton<IReader, Reader>();
            services.AddSingleton<IWriter, Writer>();
            return services;
        }
    }
}
