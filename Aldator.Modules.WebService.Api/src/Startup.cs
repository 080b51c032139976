/*
 * Builds the web service's dependency-injection container and HTTP pipeline. The constructor reads
 * the deployment type and identity provider choice from configuration. ConfigureServices registers
 * logging, identity, the EF Core contexts for the configured database, Swagger and the service
 * layer, and calls ConfigureAuthentication to choose development, JWT bearer and cookie schemes.
 * Configure orders the middleware, migrates and seeds the databases, serves two static front ends
 * chosen by listening port, and exposes Swagger and the API routes. The token events and CORS
 * setup use the logger that Configure stores.
 */
using System.Data;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Rewrite;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.FileProviders;
using Microsoft.IdentityModel.Logging;
using Microsoft.IdentityModel.Tokens;
using Microsoft.OpenApi;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Serilog;
using Aldator.Client;
using Aldator.Modules.WebService.Api.Attributes;
using Aldator.Modules.WebService.Api.Controllers;
using Aldator.Modules.WebService.Api.Filters;
using Aldator.Modules.WebService.Api.Services;
using Aldator.Modules.WebService.Api.Shared.Filters;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.DataLayer.EfIdentity;
using Aldator.Modules.WebService.ServiceLayer;
using Aldator.Modules.WebService.ServiceLayer.Account;
using Aldator.Modules.WebService.ServiceLayer.ApiKey;
using Aldator.Modules.WebService.ServiceLayer.AiAssistant;
using Aldator.Modules.WebService.ServiceLayer.Auth;
using Aldator.Modules.WebService.ServiceLayer.Deployment;
using Aldator.Modules.WebService.ServiceLayer.DeploymentResource;
using Aldator.Modules.WebService.ServiceLayer.Organization;
using Aldator.Modules.WebService.ServiceLayer.Providers;
using Aldator.Modules.WebService.ServiceLayer.UiSettings;
using Aldator.Modules.WebService.ServiceLayer.Connection;
using Aldator.Modules.WebService.ServiceLayer.DataExporter;
using Aldator.Modules.WebService.ServiceLayer.GridLogging;
using Aldator.Modules.WebService.ServiceLayer.ModuleInstance;
using Aldator.Modules.WebService.ServiceLayer.ModuleOrConnectionStats;
using Aldator.Modules.WebService.ServiceLayer.ModuleSchema;
using Aldator.Modules.WebService.ServiceLayer.Email;
using Aldator.Modules.WebService.ServiceLayer.Module;
using Aldator.Modules.WebService.ServiceLayer.StoreChecker;
using Aldator.Modules.WebService.ServiceLayer.SystemStatistics;
using Aldator.Modules.WebService.ServiceLayer.ConnectionStatistics;
using Aldator.Modules.WebService.ServiceLayer.Invitation;
using Aldator.Modules.WebService.ServiceLayer.Query;
using Aldator.Modules.WebService.ServiceLayer.QueryHistoricalData;
using Aldator.Modules.WebService.ServiceLayer.Simulation;
using Aldator.Modules.WebService.ServiceLayer.Twin;
using Aldator.Modules.WebService.ServiceLayer.Recording;
using Aldator.Modules.WebService.ServiceLayer.IGLiveTracking;
using Swashbuckle.AspNetCore.Annotations;
using Swashbuckle.AspNetCore.Filters;
using Swashbuckle.AspNetCore.SwaggerUI;
using Aldator.Modules.WebService.ServiceLayer.SharedData;
using Aldator.Modules.WebService.ServiceLayer.ContinuousMachineLearning;
using Aldator.Modules.WebService.ServiceLayer.Widget;
using Aldator.Modules.WebService.ServiceLayer.WidgetData;
using Aldator.Modules.WebService.ServiceLayer.WidgetHistoricalData;

namespace Aldator.Modules.WebService.Api
{
    public class Startup
    {
        private IConfiguration Configuration { get; }
        private readonly IWebHostEnvironment _hostingEnv;
        /// <summary>
        /// Read once in the constructor. It turns on SaaS-only telemetry and the Swagger login
        /// link, and on-premises database seeding.
        /// </summary>
        private DeploymentType DeploymentType;
        /// <summary>
        /// Assigned at the start of Configure. The CORS, seeding and token-event methods log
        /// through it, so they rely on Configure having run first.
        /// </summary>
        private ILogger<Startup> _logger;

        /// <summary>
        /// Ctor for startup.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="configuration"></param>
        public Startup(IWebHostEnvironment env, IConfiguration configuration)
        {
            _hostingEnv = env;
            Configuration = configuration;
            DeploymentType = SLHelper.GetDeploymentType(Configuration);
            // The return value is discarded. ConfigureAuthentication and JwtOptionsHandler later
            // read SLHelper.IdentityServiceProvider instead.
            SLHelper.GetIdentityServiceProviderType(Configuration);
        }

        /// <summary>
        /// ConfigureServices proper. See: https://docs.microsoft.com/en-us/aspnet/core/fundamentals/startup
        /// </summary>
        /// <param name="services"></param>
        public void ConfigureServices(IServiceCollection services)
        {
            // Lets identity-model exception messages show token details instead of redacted
            // placeholders.
            IdentityModelEventSource.ShowPII = true;
            // Serilog settings come from the configuration sections plus any sinks or enrichers
            // registered as services. The log context is added to every event.
            services.AddSerilog((d, loggerConfiguration) =>
                               loggerConfiguration
                                  .ReadFrom.Configuration(Configuration)
                                  .ReadFrom.Services(d)
                                  .Enrich.FromLogContext());
            //Abstracted IMemoryCache for better info-security and easier unit testing/moq support
            services.AddMemoryCache();
            //our key service must be a singleton since it holds our current key, so it can be reloaded as needed
            services.AddSingleton<IRsaKeyService, RsaKeyService>();

            // DB- and tied, but still good practice so that the service can be replaced easily
            services.AddScoped<IRefreshTokenStore, RefreshTokenStore>();

            //Pure utility, no state, no dependencies.
            services.AddSingleton<IJwtService, JwtService>();

            //These hold simple collections in memory and need to be a single instance.
            services.AddSingleton<IAuthorizationCodeStore, AuthorizationCodeStore>();
            services.AddSingleton<IIdentityClients, InMemoryClientStore>();

            // Uses DI for the AuthorizationCodeStore service
            services.AddScoped<IAuthRequestStore, AuthRequestStore>();

            // Holds OidcOpSessions, can be static
            services.AddSingleton<IOpSessionStore, OpSessionStore>();

            // Accounts can sign in without confirmation. The stores use AldatorIdentityDbContext,
            // which is registered further down; that order is fine because the context is resolved
            // only when first requested.
            services.AddIdentity<AldatorUser, IdentityRole>(options => {
                    options.SignIn.RequireConfirmedAccount = false;
                })
                .AddDefaultTokenProviders()
                .AddEntityFrameworkStores<AldatorIdentityDbContext>();
            // Runs before the service-layer registrations. A resolver added by development
            // authentication therefore wins over the later TryAddTransient of
            // IUserResolverService.
            ConfigureAuthentication(services);

            if ( DeploymentType == DeploymentType.SaaS) {
               services.AddApplicationInsightsTelemetry();
            }

            // Our controllers handle all response status codes
            services.AddControllersWithViews(
                    options => options.AddClaimsValueProvider())
                .AddNewtonsoftJson(options => {
                    // Enums are written and read as their names rather than numbers.
                    options.SerializerSettings.Converters.Add(new StringEnumConverter());
                    // ensure that attributes work. See: https://docs.microsoft.com/en-us/aspnet/core/web-api/jsonpatch?view=aspnetcore-2.2
                    options.SerializerSettings.NullValueHandling = NullValueHandling.Include;
                });
            services.AddRazorPages();

            services.AddCors();
            // AddCors registers services only; the actual origins come from ConfigureCors. HSTS
            // headers are emitted only outside development, where Configure calls UseHsts.
            services.AddHsts(options => {
                options.Preload = true;
                options.IncludeSubDomains = true;
            });

            services.AddSwaggerGen(c => {
                // The document name "v1" must match the "/swagger/v1/swagger.json" endpoint given
                // to the Swagger UI in Configure.
                c.SwaggerDoc("v1", new OpenApiInfo {
                    Version = "2.0",
                    Title = "AldaTor Active Caching Web Service",
                    Description = "AldaTor Active Caching Web Service (ASP.NET 5.0)",
                    Contact = new OpenApiContact() {
                        Name = "AldaTor Software",
                        Url = new Uri("https://www.vendor.example"),
                        Email = "support@vendor.example"
                    },
                    TermsOfService = new Uri("https://www.vendor.example/terms/")
                });

                c.EnableAnnotations();

                // The path is the base directory, a separator and the application name plus
                // ".xml". The project must emit its XML documentation there for summaries to
                // appear.
                c.IncludeXmlComments($"{AppContext.BaseDirectory}{Path.DirectorySeparatorChar}{_hostingEnv.ApplicationName}.xml");

                // Adds path-parameter validation to operations.
                c.OperationFilter<GeneratePathParamsValidationFilter>();
                // Appends authorization info to operation summaries.
                c.OperationFilter<AppendAuthorizeToSummaryOperationFilter>();
                // Adds security requirements info to operations.
                c.OperationFilter<SecurityRequirementsOperationFilter>();
                // Declared as an API key carried in the Authorization header, so users paste the
                // whole "bearer <token>" value into the Swagger UI.
                c.AddSecurityDefinition(
                    "oauth2",
                    new OpenApiSecurityScheme {
                        Description = "Standard Authorization header using the Bearer scheme. Example: \"bearer {token}\"",
                        In = ParameterLocation.Header,
                        Name = "Authorization",
                        Type = SecuritySchemeType.ApiKey
                    });
               c.OperationFilter<SwaggerExcludeClaimsFilter>();
            }).AddSwaggerGenNewtonsoftSupport();

            //Database setup
            var databaseType = Configuration["DatabaseType"];
            // The connection string is looked up under the DatabaseType value itself. For example,
            // DatabaseType "sqlite" reads ConnectionStrings:sqlite.
            string connString = Configuration.GetConnectionString(databaseType);
            var identityDBConnString = Configuration.GetConnectionString("IdentityDBConnection");
            // Comparisons are lower-cased, so "MSSQL" also matches. "mylocaldb" uses the SQL
            // Server provider too, and each provider points the two contexts at separate
            // migrations assemblies.
            if (databaseType.ToLowerInvariant() == "mssql" || databaseType.ToLowerInvariant() == "mylocaldb") {
                Console.WriteLine("Configuring database for use with MS SQL");
                // add DataContext as a EF Core service with SQL server
                services.AddDbContext<DataContext>(options =>
                    options.UseSqlServer(connString, 
                    b => b.MigrationsAssembly("SqlServerMigrations")), ServiceLifetime.Scoped, ServiceLifetime.Scoped);

                // add AldatorIdentityDbContext as a EF Core service with SQL server
                services.AddDbContext<AldatorIdentityDbContext>(options =>
                    options.UseSqlServer(identityDBConnString, 
                    b => b.MigrationsAssembly("IdentityService.SqlServerMigrations")), ServiceLifetime.Scoped, ServiceLifetime.Scoped);
            } else if (databaseType.ToLowerInvariant() == "sqlite") {
                Console.WriteLine("Configuring database for use with SQLite");
                // add DataContext as a EF Core service with Sqlite
                services.AddDbContext<DataContext>(options =>
                    options.UseSqlite(connString, 
                    b => b.MigrationsAssembly("SqliteMigrations")), ServiceLifetime.Scoped, ServiceLifetime.Scoped);
                // add AldatorIdentityDbContext as a EF Core service with Sqlite
                services.AddDbContext<AldatorIdentityDbContext>(options =>
                    options.UseSqlite(identityDBConnString, 
                    b => b.MigrationsAssembly("IdentityService.SqliteMigrations")), ServiceLifetime.Scoped, ServiceLifetime.Scoped);
            }  else if (databaseType.ToLowerInvariant() == "inmemory") {
                // The connection value serves as the in-memory store name. The identity store
                // falls back to the main name when IdentityDBConnection is absent, so both
                // contexts then share one store.
                Console.WriteLine("Configuring database for use with an in-memory store");
                // add DataContext as a EF Core service with in-memory store
                services.AddDbContext<DataContext>(
                    options => options.UseInMemoryDatabase(connString), ServiceLifetime.Scoped, ServiceLifetime.Scoped);
                // add AldatorIdentityDbContext as a EF Core service with in-memory store
                services.AddDbContext<AldatorIdentityDbContext>(
                    options => options.UseInMemoryDatabase(identityDBConnString ?? connString), ServiceLifetime.Scoped, ServiceLifetime.Scoped);
            } else {
                // Any other DatabaseType stops startup here, before the service layer is
                // registered.
                throw new System.NotSupportedException("Unknown DatabaseType " + databaseType + " in config file.");
            }

            // ASP.NET Core services
            services.AddHttpClient();
            services.AddHttpContextAccessor();

            // Service layer services
            services.TryAddTransient<DeploymentService>();
            services.TryAddTransient<IAccountService, AccountService>();
            services.TryAddTransient<IOrganizationService, OrganizationService>();
            services.TryAddTransient<IApiKeyService, ApiKeyService>();
            services.AddSingleton<AiPromptCache>();  // Singleton, loads prompts on start
            services.TryAddTransient<IAiAssistantService, AiAssistantService>();
            services.TryAddTransient<IDeploymentResourceService, DeploymentResourceService>();
            services.TryAddTransient<IUiSettingsService, UiSettingsService>();
            services.TryAddTransient<IConnectionService, ConnectionService>();
            services.TryAddTransient<IDataExporterService, DataExporterService>();
            services.TryAddTransient<IModuleService, ModuleService>();
            services.TryAddTransient<IWidgetService, WidgetService>();
            services.TryAddTransient<IQueryService, QueryService>();
            services.TryAddTransient<ISimulationService, SimulationService>();
            services.TryAddTransient<IConnectionStatisticsService, ConnectionStatisticsService>();
            services.TryAddTransient<IModuleOrConnectionStatsService, ModuleOrConnectionStatsService>();
            services.TryAddTransient<IProviderService, ProviderService>();
            services.TryAddTransient<IModuleSchemaService, ModuleSchemaService>();
            // Scoped, unlike its neighbours, so one factory instance is shared by everything
            // resolved within a request.
            services.TryAddScoped<IModuleInstanceServiceFactory, ModuleInstanceServiceFactory>();
            services.TryAddTransient<ISystemStatisticsService, SystemStatisticsService>();
            services.TryAddTransient<IWidgetGridService, WidgetGridService>();
            services.TryAddTransient<IWidgetDataService, WidgetDataService>();
            services.TryAddTransient<IWidgetHistoricalDataService, WidgetHistoricalDataService>();
            services.TryAddTransient<IQueryHistoricalDataService, QueryHistoricalDataService>();
            services.TryAddTransient<IGridLogger, GridLogger>();
            services.TryAddTransient<IContinuousQueryGridService, ContinuousQueryGridService>();
            services.TryAddTransient<IContinuousQueryResultGridService, QueryResultGridService>();
            services.TryAddTransient<IConnectionMetadataService, ConnectionMetadataService>();
            services.TryAddTransient<IPersistedMessageRecordingService, PersistedMessageRecordingService>();
            services.TryAddTransient<IIGLiveTrackingService, IGLiveTrackingService>();
            services.TryAddTransient<IMessageRecordingConnectorService, MessageRecordingConnectorService>();
            services.TryAddTransient<ISharedDataService, SharedDataService>();
            services.TryAddTransient<ITwinService, TwinService>();
            services.TryAddTransient<IContinuousMachineLearningSettingsService, ContinuousMachineLearningSettingsService>();
            services.TryAddTransient<IContinuousMachineLearningDataService, ContinuousMachineLearningDataService>();
            services.TryAddTransient<IMessageRecordingService, MessageRecordingService>();
            // The store checker is a single shared instance, and its hosted initializer starts
            // with the host.
            services.TryAddSingleton<IStoreCheckerService, StoreCheckerService>();
            services.AddHostedService<StoreCheckerInitializer>();

            // Must run before Configure, which compares each request's local port with
            // AppSSLPorts.ACPort and DTPort.
            AppSSLPorts.Initialize(Configuration);

            services.Configure<EmailNotifierConfig>(Configuration.GetSection("EmailNotifier"));
            // Exposes the bound EmailNotifierConfig itself as a singleton, so consumers can take
            // the config type directly rather than IOptions.
            services.TryAddSingleton(resolver =>
                resolver.GetRequiredService<Microsoft.Extensions.Options.IOptions<EmailNotifierConfig>>().Value);
            services.TryAddSingleton<IEmailNotifier, EmailNotifier>();
            services.TryAddTransient<IInvitationService, InvitationService>();           
            services.AddStaticHttpContextAccessor();
            services.TryAddTransient<IUserResolverService, UserResolverService>();
            services.TryAddTransient<IDeploymentAdministrationService, DeploymentAdministrationService>();
            try {
                // A missing value throws the InvalidOperationException and a malformed one fails
                // conversion. Both are caught, reported on the console, and startup continues with
                // the earlier ConnectTimeoutMs.
                CacheFactoryOptions.ConnectTimeoutMs = Configuration.GetValue<Int32?>("AldatorConnectTimeoutMs")
                    ?? throw new InvalidOperationException("AldatorConnectTimeoutMs not set.");
            }
            catch{
               Console.WriteLine("Bad/missing AldatorConnectTimeoutMs value in config.");
            }

            // 268435456 bytes is 256 × 1024 × 1024, the largest accepted multipart request body.
            services.Configure<FormOptions>(options => { options.MultipartBodyLengthLimit = 268435456; });

            // Refresh token cleanup service
            services
                .AddOptions<RefreshTokenCleanupOptions>()
                .Bind(Configuration.GetSection("RefreshTokenCleanupOptions"))
                .ValidateDataAnnotations()
                .Validate(o => o.Interval > TimeSpan.Zero, "Interval must be > 0")
                .Validate(o => o.KeepExpiredFor > TimeSpan.Zero, "KeepExpiredFor must be > 0")
                .Validate(o => o.KeepRevokedFor > TimeSpan.Zero, "KeepRevokedFor must be > 0")
                .ValidateOnStart();
            services.AddHostedService<RefreshTokenCleanupService>();
        }

        /// <summary>
        /// Virtual, so a derived startup can replace the whole scheme setup.
        /// </summary>
        protected virtual void ConfigureAuthentication(IServiceCollection services)
        {
            // When development authentication is configured, it replaces every scheme below.
            if (ConfigureDevAuthentication(services)) return;
            // Bearer is both the default authenticate and challenge scheme, so unauthenticated API
            // calls get a bearer challenge rather than a redirect.
            services.AddAuthentication(options => {
                options.DefaultAuthenticateScheme = "Bearer";
                options.DefaultChallengeScheme = "Bearer";
            }).AddJwtBearer("Bearer", jwtOptions => {
                JwtOptionsHandler(services, SLHelper.IdentityServiceProvider, jwtOptions);
                jwtOptions.Events = new JwtBearerEvents {
                    OnMessageReceived = context => {
                        // Does nothing, so the token is taken from the Authorization header by the
                        // handler's default behaviour.
                        return Task.CompletedTask;
                    },
                    OnAuthenticationFailed = AuthenticationFailed,
                    OnTokenValidated = ValidateToken
                };
            });
            // Cookie schemes exist only with the built-in identity provider. Their lifetime
            // follows the refresh-token lifetime of the client entry in IdentityClients whose
            // ClientId matches, compared case-insensitively, with "ACService" as the default id.
            if (SLHelper.IdentityServiceProvider == IdentityServiceProviderType.Built) {
                var clientId = Configuration.GetValue<string>("Security:Authentication:ClientId") ?? "ACService";
                var clientSec = Configuration.GetSection("IdentityClients").GetChildren().FirstOrDefault(sec => string.Equals(sec["ClientId"], clientId, StringComparison.OrdinalIgnoreCase));
                string absoluteRefreshTokenLifetimeSec = null;
                if (clientSec != null) {
                   absoluteRefreshTokenLifetimeSec = clientSec["AbsoluteRefreshTokenLifetime"];
                }
                if (string.IsNullOrEmpty(absoluteRefreshTokenLifetimeSec)) {
                    absoluteRefreshTokenLifetimeSec = "86400"; // 1 day
                }
                services.AddAuthentication()
                    .AddCookie(AuthSchemes.ACAuthSchemeName, options => {
                        options.Cookie.Name = AuthSchemes.ACAuthCookieName;
                        options.Cookie.Path = "/";
                        options.SlidingExpiration = false;
                        options.Cookie.HttpOnly = true;
                        options.Cookie.SameSite = SameSiteMode.Strict;
                        options.Cookie.SecurePolicy = CookieSecurePolicy.Always;
                        options.LoginPath = "/auth/login"; // where to put before redirect to login
                        options.LogoutPath = "/auth/logout";
                        options.ExpireTimeSpan =
                           TimeSpan.FromSeconds(Convert.ToDouble(absoluteRefreshTokenLifetimeSec) - 60); // 1 min before the refresh token expires
                    }).AddCookie(AuthSchemes.DTAuthSchemeName, options => {
                        // A second cookie scheme with identical settings, kept apart from the
                        // first by its own scheme and cookie names.
                        options.Cookie.Name = AuthSchemes.DTAuthCookieName;
                        options.Cookie.Path = "/";
                        options.SlidingExpiration = false;
                        options.Cookie.HttpOnly = true;
                        options.Cookie.SameSite = SameSiteMode.Strict;
                        options.Cookie.SecurePolicy = CookieSecurePolicy.Always;
                        options.LoginPath = "/auth/login"; // where to put before redirect to login
                        options.LogoutPath = "/auth/logout";
                        options.ExpireTimeSpan =
                           TimeSpan.FromSeconds(Convert.ToDouble(absoluteRefreshTokenLifetimeSec) - 60); // 1 min before the refresh token expires
                    });
            }
        }

        /// <summary>
        /// Fills in authority, audience and token validation for the selected provider. As a side
        /// effect it sets SLHelper.SupportDestination, the party users are told to contact.
        /// </summary>
        private void JwtOptionsHandler(IServiceCollection services, IdentityServiceProviderType identityProvider, JwtBearerOptions jwtOptions)
        {
            if (identityProvider == IdentityServiceProviderType.B2C) {

                // The authority is built as AuthURL/Tenant/Policy/v2.0/ from configuration.
                jwtOptions.Authority = $"{Configuration["Security:Authentication:AuthURL"]}/{Configuration["Security:Authentication:Tenant"]}/{Configuration["Security:Authentication:Policy"]}/v2.0/";
                jwtOptions.Audience = Configuration["Security:Authentication:ClientId"];
                SLHelper.SupportDestination = "AldaTor Software";
                jwtOptions.TokenValidationParameters = new TokenValidationParameters {
                    ValidateAudience = true,
                    ValidAudience = Configuration["Security:Authentication:ClientId"]
                };
            } else if (identityProvider == IdentityServiceProviderType.Built) {
                jwtOptions.Authority = Configuration["Security:Authentication:ValidIssuer"];
                jwtOptions.Audience = Configuration["Security:Authentication:Audience"];

                // Resolves the key service from a provider built from the registrations made so
                // far, so the key is available while options are configured.
                var rsaKeyService = services.BuildServiceProvider().GetRequiredService<IRsaKeyService>();
                // Issuer, audience, lifetime and signing key are all checked, with one minute of
                // clock skew.
                jwtOptions.TokenValidationParameters = new TokenValidationParameters {
               ValidateIssuer = true,
                  ValidateAudience = true,
                  ValidateLifetime = true,
                  ValidateIssuerSigningKey = true,

                        ValidIssuer = Configuration["Security:Authentication:ValidIssuer"],
                        ValidAudience = Configuration["Security:Authentication:Audience"],
                        ClockSkew = TimeSpan.FromMinutes(1),
                        IssuerSigningKey = rsaKeyService.Key,
                        IssuerSigningKeyResolver = (t, s, k, v) => {
                            // The resolver ignores the token, key id and parameters and always
                            // offers the same single signing key.
                            return new[] { Program.AldatorJwkFromSigningCert };
                        }
                };
                // the authority's certificate must be one that the machine trusts (a self-signed one too)
                jwtOptions.BackchannelHttpHandler = new HttpClientHandler {
                    ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => errors == SslPolicyErrors.None
                };
                SLHelper.SupportDestination = "your administrator";
            } else if (identityProvider == IdentityServiceProviderType.OIDC) {
                jwtOptions.Authority = Configuration["Security:Authentication:AuthURL"];
                jwtOptions.Audience = Configuration["Security:Authentication:ClientId"];
                // With ValidIssuer set, only the issuer is checked and signing-key validation is
                // turned off. Without it, just audience validation is switched off and the other
                // checks keep their defaults.
                jwtOptions.TokenValidationParameters = Configuration["Security:Authentication:ValidIssuer"] != null
                      ? new TokenValidationParameters {
                            ValidateIssuer = true,
                                  ValidateAudience = false,
                                  ValidIssuer = Configuration["Security:Authentication:ValidIssuer"],
                                  ValidateIssuerSigningKey = false
                        }
                      : new TokenValidationParameters {
                            ValidateAudience = false
                        };
                SLHelper.SupportDestination = "your administrator";
            }
        }

        private void AddAuthorizationPolicies(IServiceCollection services)
        {
            if ( SLHelper.IdentityServiceProvider == IdentityServiceProviderType.Built) {
                services.AddAuthorization(options => {
                    options.AddPolicy("api.read", policy =>
                      policy.RequireAssertion(context =>
                           context.User.HasClaim(c =>
                               c.Type == "scope" && c.Value.Contains("api.read"))));
                    options.AddPolicy("api.write", policy =>
                        policy.RequireAssertion(context =>
                            context.User.HasClaim(c =>
                                c.Type == "scope" && c.Value.Contains("api.write"))));
                    options.AddPolicy("admin", policy =>
                        policy.RequireRole("admin"));
                });
            }
        }

        /// <summary>
        /// Returns false, leaving normal authentication in charge, when DevFakes:Auth:UserIdentity
        /// is blank. Once that value is set, DevFakes:Auth:UserEmail becomes mandatory.
        /// </summary>
        private bool ConfigureDevAuthentication(IServiceCollection services)
        {
            var devUserEmail = Configuration["DevFakes:Auth:UserIdentity"];
            if (string.IsNullOrWhiteSpace(devUserEmail)) return false;
            var devUserName = Configuration["DevFakes:Auth:UserEmail"];
            if (string.IsNullOrWhiteSpace(devUserName)) {
                throw new ApplicationException("Missing DevFakes:Auth:UserEmail config value");
            }
            Console.WriteLine( "Configuring with local development authentication. NOT FOR PRODUCTION USE!" );
            // The identity is named by the UserIdentity value and carries an "emails" claim
            // holding the UserEmail value, the claim type ValidateToken looks for.
            var identity = new System.Security.Principal.GenericIdentity(devUserEmail);
            identity.AddClaim( new Claim("emails", devUserName) );   
            services.AddAuthentication(options => {
                options.DefaultAuthenticateScheme = DevAuthenticationDefaults.AuthenticationScheme;
                options.DefaultChallengeScheme = DevAuthenticationDefaults.AuthenticationScheme;
            }).AddDevAuth(o => {
                o.Identity = identity;
            });
            // Registered before ConfigureServices reaches its TryAddTransient for the same
            // interface, so this fixed-identity resolver is the one used.
            services.AddSingleton<IUserResolverService>( new DevUserResolverService(identity) );
            return true;
        }

        /// <summary>
        /// Configure routes default/fallback.
        /// The acweb version of fallback matches any single-segment URL, e.g. http://localhost/dashboard and
        ///  replaces it with <WebRootPath>/ac/dashboard.html
        /// </summary>
        /// <param name="app"></param>
        /// <param name="env"></param>
        /// <param name="logger"></param>
        /// <param name="loggerFactory"></param>
        public virtual void Configure(IApplicationBuilder app, IWebHostEnvironment env, ILogger<Startup> logger, ILoggerFactory loggerFactory)
        {
            // Stored first, because the database seeding and per-request callbacks below log
            // through _logger.
            _logger = logger;

            // Passes the host's logger factory to the grid connection client.
            Client.GridConnection.SetLoggerFactory(loggerFactory);

            if ( env.IsDevelopment()) {
               app.UseDeveloperExceptionPage();
            } else {
               // Outside development, unhandled exceptions produce a plain-text 500 response. The
               // exception is logged, and the body carries only a generic message followed by 512
               // spaces.
               app.UseExceptionHandler(errorApp => {
                  errorApp.Run(async context => {
                     context.Response.StatusCode = 500;
                     context.Response.ContentType = "text/plain";

                     var error = context.Features.Get<IExceptionHandlerPathFeature>();
                     if (logger != null) {
                        logger.LogError(error?.Error.ToString()); // logger passed via DI to Configure
                     }
                     // prevent leaking raw exceptions
                     await context.Response.WriteAsync("An error has occurred. Please try the operation again in a few seconds. If this error persists, please contact AldaTor Support.");

                     // pad to avoid all I/O that went into writing to response does not throw new HttpResponseException
                     await context.Response.WriteAsync(new string(' ', 512));
                  });
               });

               app.UseHsts();
            }

            // this is important since we want to both persist migrations and perform
            // upgrades when users provide later version of the Dashboard
            CheckAndConfigureDatabaseIfOnPrem(app);
            // The identity database is migrated for every deployment type, while the main data
            // context is migrated only on-premises.
            Utilities.EnsureDatabaseMigration<AldatorIdentityDbContext>(app);

            app.UseCookiePolicy();
            
            // Rewrite rule hack for when we're serving acweb. Rewrite "uri" to "uri.html". Don't redirect existing .html calls
            var rewriteOptions = new RewriteOptions().AddRewrite(@"^(?!(swagger|api|auth)$)(?!(swagger|api|auth)/)([^/.]+)$", "$3.html", true);

            var acRoot = Path.Combine(env.WebRootPath, "ac");
            var dtRoot = Path.Combine(env.WebRootPath, "dt");
            
            // Set whenever either front-end folder exists. The port-based branches below are then
            // used instead of serving the web root directly.
            var hostIsLocalhost = true;

            // With neither folder present, files are served straight from the web root with
            // default documents.
            if (!Directory.Exists(acRoot) && !Directory.Exists(dtRoot)) {
                hostIsLocalhost = false;

                app.UseDefaultFiles();
                app.UseStaticFiles();
                app.UseRewriter(rewriteOptions);
            }

            // Routing comes before CORS, authentication and authorization, so those see the
            // selected endpoint. Authorization must follow authentication.
            app.UseRouting();
            app.UseHttpsRedirection()
                .UseCors(builder => ConfigureCors(builder))
               .UseAuthentication();

            app.UseAuthorization();

            // Captured once here and read by the root endpoint to list listening addresses.
            var serverAddressesFeature = app.ServerFeatures.Get<IServerAddressesFeature>();

            string loginLink = String.Empty;
            SwaggerUIOptions swaggerUIOptions = null;
            
            if ( hostIsLocalhost ) {
                if (Directory.Exists(acRoot)) {
                    app.MapWhen(context => {
                            // Matches requests arriving on the AC port outside /api, /auth and
                            // /swagger. StartsWithSegments compares whole segments, so "/apiary"
                            // is still served as a front-end file.
                            return context.Connection.LocalPort == AppSSLPorts.ACPort &&
                                !context.Request.Path.StartsWithSegments("/api") &&
                                !context.Request.Path.StartsWithSegments("/auth") &&
                                !context.Request.Path.StartsWithSegments("/swagger");
                        },
                        branch => {
                            var fileProvider = new PhysicalFileProvider(acRoot);
                            // Default files map a folder to its index page and the rewriter adds
                            // ".html". Static files then serve the result from the AC folder.
                            branch.UseDefaultFiles(new DefaultFilesOptions { FileProvider = fileProvider });
                            branch.UseRewriter(rewriteOptions);
                            branch.UseStaticFiles(new StaticFileOptions {
                                FileProvider = fileProvider,
                                RequestPath = ""
                            });
                            // Anything the static files did not serve falls through to here and
                            // gets index.html. For example, "/orders/42" still loads the
                            // single-page app.
                            branch.Run(async (context) => {
                                var indexPath = Path.Combine(acRoot, "index.html");
                                context.Response.ContentType = "text/html; charset=utf-8";
                                await context.Response.SendFileAsync(indexPath);
                            });
                        });
                }

                if (Directory.Exists(dtRoot)) {
                    app.MapWhen(context => {
                            // Same branch for the DT port, served from the DT folder.
                            return context.Connection.LocalPort == AppSSLPorts.DTPort &&
                            !context.Request.Path.StartsWithSegments("/api") &&
                            !context.Request.Path.StartsWithSegments("/auth") &&
                            !context.Request.Path.StartsWithSegments("/swagger");
                        },
                        branch => {
                            var fileProvider = new PhysicalFileProvider(dtRoot);
                            branch.UseDefaultFiles(new DefaultFilesOptions { FileProvider = fileProvider });
                            branch.UseRewriter(rewriteOptions);
                            branch.UseStaticFiles(new StaticFileOptions {
                                FileProvider = fileProvider,
                                RequestPath = ""
                            });
                            branch.Run(async (context) => {
                                var indexPath = Path.Combine(dtRoot, "index.html");
                                context.Response.ContentType = "text/html; charset=utf-8";
                                await context.Response.SendFileAsync(indexPath);
                            });
                        });
                }
            }

            //Enable Middleware to serve generated Swagger as a JSON endpoint.
            app.UseSwagger(c => {
                // route change to let serve additional html for authorization
                c.RouteTemplate = "swagger/{documentName}/swagger.json";
                // Runs each time swagger.json is requested. It sets the server list to the
                // caller's scheme and host, so "Try it out" targets the address actually used.
                c.PreSerializeFilters.Add((swaggerDoc, httpReq) => {
                    swaggerDoc.Servers =
                        new List<OpenApiServer> { new OpenApiServer { Url = $"{httpReq.Scheme}://{httpReq.Host.Value}" } };
                
                    if (DeploymentType == DeploymentType.SaaS) {
                       var tenant = Configuration["Security:Authentication:Tenant"];
                       var readScope = Configuration["Security:Authentication:ScopeRead"];
                       var writeScope = Configuration["Security:Authentication:ScopeWrite"];
                       var policy = Configuration["Security:Authentication:Policy"];
                       var clientId = Configuration["Security:Authentication:ClientId"];
                       // Policy, client id and scope are URL-escaped, and the tenant is inserted
                       // as given. The redirect URI is the request's own scheme and host.
                       loginLink = string.Format(
                           CultureInfo.InvariantCulture,
                           "https://tenant.b2clogin.example/{0}/oauth2/v2.0/authorize?p={1}&client_id={2}&redirect_uri=" + httpReq.Scheme + "://" + httpReq.Host.Value + "&scope=https://{3}&response_type=token&nonce=defaultNonce&prompt=login",
                           tenant,
                           Uri.EscapeDataString(policy),
                           Uri.EscapeDataString(clientId),
                           Uri.EscapeDataString($"{tenant}/{readScope}"));
                       // Updates the UI options captured at configuration time. Until swagger.json
                       // has been requested once, the link set there still has an empty href.
                       swaggerUIOptions.HeadContent = $"<a href={loginLink}>Login to B2C</a>";
                    }
                });
            });

            // Enable middleware to serve swagger-ui (HTML, JS, CSS, etc.), specifying the Swagger JSON endpoint.
           app.UseSwaggerUI(c => {
               // Keeps a reference to the UI options so the pre-serialize filter above can change
               // their HeadContent later.
               swaggerUIOptions = c;
               if (DeploymentType == DeploymentType.SaaS) {
                  c.HeadContent = $"<a href={loginLink}>Login to B2C</a>";
               }
               c.SwaggerEndpoint("/swagger/v1/swagger.json", "AldaTor Active Caching Web Service");
           });
            
            // Mvc endpoints
            app.UseEndpoints(endpoints => {
                // Controller routes live under "api/", with Home/Index as defaults and an optional
                // id.
                endpoints.MapControllerRoute(
                    name: "default",
                    pattern: "api/{controller=Home}/{action=Index}/{id?}"
                );

                // The root page lists the machine name, listening addresses and the HTML-encoded
                // request URL. It is reached only when no front-end branch or static default file
                // has answered "/".
                endpoints.MapGet("/", async context => {
                    context.Response.ContentType = "text/html";
                    var machineInfo = $"<h2>Aldator.Modules.WebService.Api: {Environment.MachineName}</h2>";
                    if (serverAddressesFeature != null) {
                        machineInfo += ($"<p>Listening on the following addresses: {String.Join(", ", serverAddressesFeature.Addresses)}</p>");
                    }
                    machineInfo += ($"<p>Request URL: {System.Net.WebUtility.HtmlEncode(context.Request.GetDisplayUrl())}<p>");
                    await context.Response.WriteAsync(machineInfo);
                });
            });
            // Runs after the pipeline is built, so the dev account and deployment exist before the
            // first request.
            SetupDevDatabase(app);
        }

        private void CheckAndConfigureDatabaseIfOnPrem(IApplicationBuilder app)
        {
            // Only on-premises deployments migrate the main data context and make sure the
            // built-in administrator and its organization exist.
            if ( DeploymentType == DeploymentType.OnPrem) {
                // make sure the data context is migrated to its latest version
                Utilities.EnsureDatabaseMigration<DataContext>( app );
                
                // upon upgrade, we need to add a new admin user with the website URLs
                using ( var scope = app.ApplicationServices.CreateScope() ) {
                    var ctx = scope.ServiceProvider.GetService<DataContext>();
                   // read required configuration values
                   string adminUserName = Configuration["Security:Authentication:OnPremAdminUserName"] ?? "admin@localhost.net";
                   string orgName = Configuration["Security:Authentication:OnPremOrganizationName"] ?? "On-Premises Organization";
                   
                   AccountService accountService = new AccountService( ctx );
                   try {
                       // An AuthenticationException from these lookups is treated as "account does
                       // not exist" and handled in the catch below.
                       var details = accountService.GetAccountDetails(adminUserName);
                       var org = accountService.GetDefaultOrganization(adminUserName);

                       // An existing admin keeps its account. Only the default organization name
                       // is updated, and only when it differs from the configured one ignoring
                       // case.
                       if ( !string.Equals(orgName, org.OrgName, StringComparison.OrdinalIgnoreCase) ) {
                           org.OrgName = orgName;
                           ctx.SaveChanges();
                       }
                       // done, we have a user already
                   }
                   catch ( AuthenticationException ) {
                       // add it
                       try {
                           // Creates the administrator as owner of the named organization with
                           // premium tier and approved status.
                           accountService.AddNewAccount(new AccountDetails() {
                                   Name = adminUserName,
                                   DisplayName = "Built-In Administrator",
                                   ResourceTier = AccountTier.Premium,
                                   Status = ActivationStatus.Approved,
                                   PendingOrgInvitations = new List<string>()
                               }, orgName, MembershipRole.OrganizationOwner, DeploymentType.OnPrem);
                       }
                       catch (DuplicateNameException dupex ) {
                           // A duplicate is logged and seeding still goes on to set the connection
                           // string.
                           _logger.LogError(dupex, "Could not add a new on-prem admin user (likely already added): " + adminUserName + ". Verify this account integrity in the WebService database.");
                       }
                       
                       // set the grid connection string 
                       var cnnStr = Configuration["Security:Authentication:DefaultAldatorConnectionString"];
                       DeploymentService deploymentService = new DeploymentService( ctx );
                       deploymentService.SetAldatorConnectionString( adminUserName, orgName, 
                           DeploymentService.OnPremDeploymentName, cnnStr );
                   }
                }
            }
        }

        /// <summary>
        /// create the database for the local test user if necessary
        /// </summary>
        /// <param name="app"></param>
        private void SetupDevDatabase(IApplicationBuilder app)
        {
            var databaseType = Configuration["DatabaseType"];
            // Runs for SQLite, in-memory and local SQL Server setups. EnsureCreated builds the
            // schema from the model when the database does not exist yet.
            if (databaseType.ToLowerInvariant() == "sqlite" || databaseType.ToLowerInvariant() == "inmemory" || databaseType.ToLowerInvariant() == "mylocaldb") {
                using (var scope = app.ApplicationServices.CreateScope()) {
                    var ctx = scope.ServiceProvider.GetService<DataContext>();

                    // make sure the database is created             
                    ctx.Database.EnsureCreated();

                    // create a temp user if we're in the demo mode and hard-coded credentials active
                    var devUserEmail = Configuration["DevFakes:Auth:UserEmail"];
                    if (!string.IsNullOrWhiteSpace(devUserEmail)) {
                        try {
                            // add a new user with a default organization
                            var accountService = new AccountService(ctx);
                            // A DuplicateNameException means the account already exists and is
                            // ignored, so repeated starts are harmless.
                            accountService.AddNewAccount(new AccountDetails() {
                                Name = devUserEmail,
                                ResourceTier = AccountTier.Premium,
                                Status = ActivationStatus.Approved,
                                PendingOrgInvitations = new List<string>()
                            });
                        }
                        catch (DuplicateNameException) { }

                        // add pre-configured grid info (optional)
                        var gridConnection = Configuration["DevFakes:AldaTorGridConnection"];
                        if (!string.IsNullOrWhiteSpace(gridConnection)) {
                            _logger.LogDebug("Developer mode connection string provided for the default deployment: " + gridConnection);
                            var deploymentService = new DeploymentService(ctx);
                            // The dev email is passed as both the account and the organization
                            // name.
                            deploymentService.SetAldatorConnectionString(devUserEmail, devUserEmail, 
                                DeploymentService.DefaultDeploymentName, gridConnection);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Configures middleware for CORS access to all end points in appSettings.json   
        /// </summary>
        /// <returns>A CorsPolicyBuilder object</returns>
        protected virtual CorsPolicyBuilder ConfigureCors(CorsPolicyBuilder builder)
        {
            // Each child value of Security:CorsOrigins becomes one allowed origin.
            string[]
                allowableOrigins = Configuration.GetSection("Security:CorsOrigins")?.GetChildren()?.Select(x => x.Value)?.ToArray();
            // With no origins configured, the builder is returned unchanged and no cross-origin
            // access is granted.
            if (allowableOrigins is { Length: > 0 }) {
                _logger.LogInformation("CORS access permitted.");
                return builder.WithOrigins(allowableOrigins).AllowAnyHeader().AllowAnyMethod();
            }
            return builder;
        }

        /// <summary>
        /// Validate token was issued by the Dashboard. Claim-based checks are performed after this in
        /// the authorization filter.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        private Task ValidateToken(TokenValidatedContext context)
        {
            // Runs after the signature and lifetime checks pass. It fails the request when the
            // principal has no identity.
            ClaimsPrincipal claimsPrincipal = context.Principal;
            var identity = claimsPrincipal.Identities.FirstOrDefault();
            if ( identity == null ) {
                context.Fail("The token validation failed: no identity on principal.");
                return Task.CompletedTask;
            }
            
            var isAuthenticated = claimsPrincipal.Identity.IsAuthenticated;
            if (isAuthenticated) {
                // A missing "emails" claim is only logged; the token is still accepted.
                string userId = identity.Claims.FirstOrDefault( x => x.Type == "emails" )?.Value;
                if (string.IsNullOrEmpty(userId)) {
                   _logger.LogError("The token validation failed for token: " + context.SecurityToken?.ToString());
                }

                // An authenticated principal must carry "sub", or failing that a NameIdentifier
                // claim. For example, a token with neither is rejected here.
                string sub = claimsPrincipal.FindFirstValue("sub") ?? claimsPrincipal.FindFirstValue(ClaimTypes.NameIdentifier);
                if (string.IsNullOrEmpty(sub)) {
                    context.Fail("The token validation failed: missing subject (sub) claim.");
                    return Task.CompletedTask;
                }
            }
            // A principal that is not authenticated passes through without these checks.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Callback method for B2C-authentication failures where a challenge does not force a redirect (ASP behavior).  
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        private Task AuthenticationFailed(AuthenticationFailedContext context)
        {
            // Logs the failure reason and returns, leaving the handler's own failed result in
            // place.
            var logMessage = "The request authentication failed: " + context.Exception.Message;
            _logger.LogError(logMessage, context);
            return Task.CompletedTask;
        }
    }
}
