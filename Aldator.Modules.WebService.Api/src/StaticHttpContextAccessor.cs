/*
 * Provides one process-wide HttpContextAccessor, created lazily and thread-safely on first read.
 * It also registers that same instance as the DI singleton, so static callers and injected callers
 * share it.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Aldator.Modules.WebService.Api
{
    public static class StaticHttpContextAccessor
    {        
        public static IHttpContextAccessor Instance
        {
            get { return lazy.Value; }
        }

        private static readonly Lazy<IHttpContextAccessor> lazy =
            new Lazy<IHttpContextAccessor>(() => new HttpContextAccessor());
    }

    public static class StaticHttpContextAccessorExtensions
    {
        public static void AddStaticHttpContextAccessor(this IServiceCollection services)
        {
            services.AddSingleton(StaticHttpContextAccessor.Instance);
        }
    }
}
