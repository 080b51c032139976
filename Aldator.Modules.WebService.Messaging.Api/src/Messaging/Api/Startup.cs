using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.HttpsPolicy;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Logging;
using Microsoft.OpenApi;
using Newtonsoft.Json;
using Aldator.Modules.WebService.ServiceLayer.ApiKey;
using Serilog;
using Serilog.Settings.Configuration;
using Swashbuckle.AspNetCore.Filters;
using Swashbuckle.AspNetCore.Swagger;
using Swashbuckle.AspNetCore.SwaggerGen;
using Swashbuckle.AspNetCore.SwaggerUI;

namespace Aldator.Modules.WebService.Messaging.Api
{
    public class Startup
    {
        private readonly IWebHostEnvironment _hostingEnv;

        private IConfiguration Configuration { get; }

        private ILogger<Startup> _logger;

        public Startup( IWebHostEnvironment env, IConfiguration configuration )
        {
            _hostingEnv = env;
            Configuration = configuration;
        }

        public void ConfigureServices( IServiceCollection services )
        {
#if DEBUG
            // Shows UserId and UserName in exceptions. This is turned off in JwtSecurityTokenHandler
            // for release builds to avoid exposing PII.
            IdentityModelEventSource.ShowPII = true;
#endif

            services
                .AddSerilog( ( p, loggerConfiguration ) =>
                {
                    loggerConfiguration.ReadFrom.Configuration( Configuration ).ReadFrom.Services( p ).Enrich.FromLogContext();
                } );

            services.AddControllers().AddNewtonsoftJson( options =>
            {
                options.SerializerSettings.Converters.Add( new Newtonsoft.Json.Converters.StringEnumConverter() );
                options.SerializerSettings.NullValueHandling = NullValueHandling.Ignore;
            } );

            services.AddCors();

            services.AddHsts( options =>
            {
                options.Preload = true;
                options.IncludeSubDomains = true;
            } );

            services
                .AddSwaggerGen( c =>
                {
                    c.SwaggerDoc("v1",
                        new OpenApiInfo
                        {
                            Version = "1.0.0",
                            Title = "AldaTor Active Caching Messaging REST API",
                            Description =
                                "AldaTor Active Caching Messaging REST API",
                            Contact = new OpenApiContact
                            {
                                Name = "Example Vendor",
                                Url = new Uri("https://www.vendor.example"),
                                Email = "support@vendor.example",
                            },
                            TermsOfService = new Uri("https://www.vendor.example/terms/"),
                        });

                    c.EnableAnnotations();
                    c.IncludeXmlComments( $"{AppContext.BaseDirectory}{Path.DirectorySeparatorChar}{_hostingEnv.ApplicationName}.xml", includeControllerXmlComments: false );
                    c.DocumentFilter<WebService.Api.Shared.Filters.BasePathFilter>("/api/v1"); // set the api base path
                    c.OperationFilter<WebService.Api.Shared.Filters.GeneratePathParamsValidationFilter>();
                    c.OperationFilter<AppendAuthorizeToSummaryOperationFilter>();
                    c.OperationFilter<SecurityRequirementsOperationFilter>();
                    c.AddSecurityDefinition(
                        "oauth2",
                        new OpenApiSecurityScheme
                        {
                            Description =
                                "Standard Authorization header using the Bearer scheme. Example: \"bearer {token}\"",
                            In = ParameterLocation.Header,
                            Name = "Authorization",
                            Type = SecuritySchemeType.ApiKey,
                        } );
                } )
                .AddSwaggerGenNewtonsoftSupport();

            var databaseType = Configuration[ "DatabaseType" ];
            var connString = Configuration.GetConnectionString( databaseType );

            switch ( databaseType.ToLowerInvariant() )
            {
                case "mssql":
                    Console.WriteLine( "Configuring database for use with MS SQL" );
                    services.AddDbContext<WebService.DataLayer.EfCode.DataContext>( options =>
                            options.UseSqlServer( connString, b => b.MigrationsAssembly( "SqlServerMigrations" ) ),
                        ServiceLifetime.Scoped, ServiceLifetime.Scoped );
                    break;
                case "sqlite":
                    Console.WriteLine( "Configuring database for use with SQLite" );
                    services.AddDbContext<WebService.DataLayer.EfCode.DataContext>( options =>
                            options.UseSqlite( connString, b => b.MigrationsAssembly( "SqliteMigrations" ) ),
                        ServiceLifetime.Scoped, ServiceLifetime.Scoped );
                    break;
                case "inmemory":
                    Console.WriteLine( "Configuring database for use with an in-memory store" );
                    services.AddDbContext<WebService.DataLayer.EfCode.DataContext>( options =>
                            options.UseInMemoryDatabase(connString),
                        ServiceLifetime.Scoped, ServiceLifetime.Scoped );
                    break;
                default:
                    throw new NotSupportedException($"Unknown DatabaseType { databaseType } in config file.");
            }

            services.AddMemoryCache();

            services.Configure<AuthenticationOptions>( Configuration.GetSection( "Security:Authentication" ) );
            services.TryAddSingleton( resolver => resolver.GetRequiredService<IOptions<AuthenticationOptions>>().Value );

            services.AddTransient<IApiKeyService, ApiKeyService>();
            services.AddTransient<Services.IMessagePosterService, Services.MessagePosterService>();
        }

        public void Configure( IApplicationBuilder app, IWebHostEnvironment env, ILogger<Startup> logger )
        {
            _logger = logger;

            if ( env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                app.UseHsts();
            }
            
            app.UseStaticFiles();
            app.UseRouting();
            var serverAddressesFeature = app.ServerFeatures.Get<Microsoft.AspNetCore.Hosting.Server.Features.IServerAddressesFeature>();
            
            app
                .UseHttpsRedirection()
                .UseCors( builder => ConfigureCors( builder ) )
                .UseAuthentication()
                .UseSwagger( c =>
                {
                    c.RouteTemplate = "swagger/{documentName}/swagger.json";
                    c.PreSerializeFilters.Add( ( swaggerDoc, httpReq ) =>
                    {
                        const string routePrefix = "api/v1";
                        swaggerDoc.Servers = new System.Collections.Generic.List<OpenApiServer>
                        {
                            new OpenApiServer { Url = $"{httpReq.Scheme}://{httpReq.Host.Value}/{routePrefix}" },
                        };
                    } );
                } )
                .UseSwaggerUI( c =>
                {
                    c.SwaggerEndpoint( "/swagger/v1/swagger.json", "AldaTor Active Caching Messaging REST API" );

                } )
                .UseEndpoints( endpoints =>
                {
                    endpoints.MapControllerRoute(
                        name: "default",
                        pattern: "{controller=Home}/{action=Index}/{id?}" );

                    endpoints.MapGet("/", async context =>
                    {
                        context.Response.ContentType = "text/html";
                        var message = $"<h2>Aldator.Modules.WebService.Messaging.Api: {Environment.MachineName}</h2>";
                        if (serverAddressesFeature != null)
                        {
                            message += $"<p>Listening on the following addresses: {string.Join(", ", serverAddressesFeature.Addresses )}</p>";
                        }
                        message += $"<p>Request URL: {System.Net.WebUtility.HtmlEncode(Microsoft.AspNetCore.Http.Extensions.UriHelper.GetDisplayUrl(context.Request))}<p>";
                        await context.Response.WriteAsync(message);
                    });
                } );

        }

        protected virtual CorsPolicyBuilder ConfigureCors( CorsPolicyBuilder builder )
        {
            var cfgValues = Configuration.GetSection( "Security:CorsOrigins" )
                ?.GetChildren()
                ?.Select( x => x.Value )
                ?.ToArray();
            if ( !( cfgValues == null || cfgValues.Length == 0 ) )
            {
                _logger.LogInformation("CORS access permitted.");
                return builder.WithOrigins( cfgValues )
                    .AllowAnyHeader()
                    .AllowAnyMethod();
            }
            return builder;
        }
    }
}
