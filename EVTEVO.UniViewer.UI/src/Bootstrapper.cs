/*
 * Starts the viewer under Caliburn.Micro, using Microsoft dependency injection as its container.
 * OnStartup builds the service provider and logger first, because every later step resolves from
 * them. It then copies a legacy config file if needed, picks a start file from the command line or
 * saved settings, applies the saved theme and adjusts menu drop alignment, and only then shows the
 * shell view model. The service collection registers each public concrete class in the core and
 * entry assemblies as transient, then adds shared singletons. GetInstance and GetAllInstances send
 * Caliburn's lookups to that provider.
 */
namespace EVTEVO.UniViewer.UI;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Caliburn.Micro;
using EVTEVO.Factory;
using EVTEVO.Flex.Core.Config;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.Core.Configuration;
using EVTEVO.UniViewer.Core.FootPedal;
using EVTEVO.UniViewer.Core.UIAudit;
using Core;

public class Bootstrapper : BootstrapperBase
{
    /// <summary>
    /// Both fields are assigned at the start of OnStartup and are null until then.
    /// </summary>
    private IServiceProvider _serviceProvider = null!;
    private ILogger _logger = null!;

    /// <summary>
    /// Passing true ties the bootstrapper to the running Application, so its startup, exit and
    /// unhandled-exception events reach the overrides below. Initialize performs that wiring.
    /// </summary>
    public Bootstrapper() : base(true)
    {
        Initialize();
    }

    private static string Version => Assembly.GetEntryAssembly()!.GetName().Version!.ToString(4);

    protected override void OnStartup(object sender, StartupEventArgs e)
    {
        _serviceProvider = BuildServiceProvider();
        _logger = _serviceProvider.GetRequiredService<ILogger<Bootstrapper>>();
        _logger.LogInformation("Viewer {version}", Version);

        // Runs after the logger exists so that failures can be logged, and before any user
        // settings are read.
        MigrateConfig();

        HandleStartupOptions(e.Args);
        ApplySavedTheme();
        SetDropAlignment();

        // Routes every Caliburn action invocation through ActionFilterManager.Execute instead of
        // the default invoker.
        ActionMessage.InvokeAction = Core.ActionFilterManager.Execute;
        DisplayRootViewFor<Shell.ShellViewModel>();
    }

    private static IServiceProvider BuildServiceProvider()
    {
        var services = new ServiceCollection();
        
        var config = new ConfigurationBuilder()
            .SetBasePath(AppDomain.CurrentDomain.BaseDirectory)
            .AddJsonFile("appsettings.json", true)
            .Build();

        var applicationSettings = new ApplicationSettings();
        config.GetSection("ApplicationSettings").Bind(applicationSettings);
        services.AddSingleton(applicationSettings);

        services.AddLogging(logging =>
        {
            var loggingSection = config.GetSection("Logging");
            logging.AddConfiguration(loggingSection);
            logging.AddConsole();
            logging.AddFile(loggingSection);
        });

        // Register all core types, etc
        var assemblies = new List<Assembly>()
        {
            typeof(PlaybackService).Assembly,
            Assembly.GetEntryAssembly()!
        };
        // Registering each exported concrete class lets Caliburn resolve view models and views by
        // type without listing them one by one.
        foreach (var assembly in assemblies)
        {
            foreach (var type in assembly.GetExportedTypes().Where(IsValidClassType))
            {
                services.AddTransient(type);
            }
        }

        // Transient, so each resolution loads a new playback system through the factory and gives
        // it the container's logger factory.
        services.AddTransient<IEvtevoUniViewerSystem>(x =>
        {
            return BuildPlaybackSystem(x.GetRequiredService<ILoggerFactory>());
        });
        // These come after the blanket transient loop, and a later registration wins for
        // single-service lookups, so these classes resolve as singletons. GetServices on such a
        // type still returns both registrations.
        services.AddSingleton<IEventAggregator, EventAggregator>();
        services.AddSingleton<IWindowManager, WindowManager>();
        services.AddSingleton<UIAuditor>();
        services.AddSingleton<PlaybackService>();
        services.AddSingleton<FootPedalService>();
        services.AddSingleton<IConfigProvider<UserSettings>, FileConfigProvider<UserSettings>>();
        services.AddSingleton<UniViewerState>();
        services.AddSingleton<ICredentialProvider, LoginCredentialProvider>();
        services.AddSingleton<Controls.AudioChannelsViewModel>();
        services.AddSingleton(r => new WindowStateTracker(
            r.GetRequiredService<IEventAggregator>(),
            r.GetRequiredService<UniViewerState>(),
            r.GetRequiredService<Controls.AudioChannelsViewModel>()));

        return services.BuildServiceProvider();

        // Excludes interfaces and abstract classes, including static classes, which are abstract
        // at runtime. Structs and enums fail IsClass.
        bool IsValidClassType(Type type)
        {
            return type.IsClass && !type.IsAbstract;
        }
    }

    /// <summary>
    /// Creates the implementation from the named assembly and type. The cast throws if the created
    /// object does not implement the interface.
    /// </summary>
    private static IEvtevoUniViewerSystem BuildPlaybackSystem(ILoggerFactory loggerFactory)
    {
        var evtevoFactory = new EvtevoFactoryConfigurationAssembly("EVTEVO.PlaybackSystem.StreamingAPI",
            "EVTEVO.PlaybackSystem.EvtevoUniViewerSystem");
        var viewer = (IEvtevoUniViewerSystem)evtevoFactory.Instantiate();
        viewer.SetLoggerFactory(loggerFactory);
        return viewer;
    }

    /// <summary>
    /// Copies only when the legacy file exists and the new one does not, so an existing config at
    /// the new path is never overwritten. Any IO error is logged and startup continues.
    /// </summary>
    private void MigrateConfig()
    {
        try
        {
            var config = _serviceProvider.GetRequiredService<ApplicationSettings>();
            var legacyConfig = @"C:\ProgramData\EVTEVO\UniversalViewer\Configuration\Config.json";
            if (File.Exists(legacyConfig) && !File.Exists(config.ConfigPath))
            {
                File.Copy(legacyConfig, config.ConfigPath);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error migrating legacy config file to new location");
        }
    }

    /// <summary>
    /// A single non-blank argument, such as a path passed when a file is opened with the app,
    /// becomes the start file. With zero arguments, two or more, or a blank one, the last file is
    /// reopened only if ReopenLastFile is set.
    /// </summary>
    private void HandleStartupOptions(string[] args)
    {
        var settings = _serviceProvider.GetRequiredService<IConfigProvider<UserSettings>>().GetConfig();
        // commandline args always override settings to reopen last file
        if (args.Length == 1 && !string.IsNullOrWhiteSpace(args[0]))
        {
            StartupInstructions.StartFilePath = args[0];
        }
        else if (settings.ReopenLastFile)
        {
            StartupInstructions.StartFilePath = settings.LastFilePath;
        }
    }

    /// <summary>
    /// The theme the user saved is applied before the shell is shown; an unknown or empty name
    /// leaves the first theme.
    /// </summary>
    private void ApplySavedTheme()
    {
        var settings = _serviceProvider.GetRequiredService<IConfigProvider<UserSettings>>().GetConfig();
        // This overload is case-sensitive. A null or unmatched name returns false, and ChangeTheme
        // is not called.
        if (Enum.TryParse(settings.Theme, out Theme theme))
        {
            App.ChangeTheme(theme);
        }
    }

    /// <summary>
    /// When the system reports right-aligned menu dropping (true), the private static cache field
    /// is overwritten through reflection so later reads see false. If the field is not found, the
    /// null-conditional call does nothing.
    /// </summary>
    private static void SetDropAlignment()
    {
        // https://stackoverflow.com/questions/25495696/why-are-wpf-context-menus-opened-upwards-when-space-under-mouse-is-low
        // Help's fix the horizontal position when dropping upwards.
        if (SystemParameters.MenuDropAlignment == true)
        {
            var t = typeof(SystemParameters);
            var field = t.GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);
            field?.SetValue(null, false);
        }
    }

    /// <summary>
    /// The key is ignored, and an unregistered type throws instead of returning null.
    /// </summary>
    protected override object GetInstance(Type service, string? key)
    {
        return _serviceProvider.GetRequiredService(service);
    }

    /// <summary>
    /// Yields an empty sequence when nothing is registered for the type.
    /// </summary>
    protected override IEnumerable<object> GetAllInstances(Type service)
    {
        return _serviceProvider.GetServices(service);
    }

    /// <summary>
    /// Logs the exception, then leaves handling to the base class.
    /// </summary>
    protected override void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        _logger.LogError(e.Exception, "Unhandled Exception");
        base.OnUnhandledException(sender, e);
    }

    protected override void OnExit(object sender, EventArgs e)
    {
        _logger.LogDebug("Bye!");
    }
}
