// The library's example: what an app that uses it does, from start-up on.
using System;
using System.Collections.Generic;
using ElraBex.Helper;
using ElraBex.Interfaces;
using ElraBex.JackRetask;
using ElraBex.Logging;
using ElraBex.Models;
using Karambolo.Extensions.Logging.File;
using Microsoft.Extensions.DependencyInjection;
using Windows.Media.Devices;

HostHelper.Initialize((context, services) =>
{
    services.AddSingleton<IFileService, FileService>();
    services.AddSingleton<ILocalSettingsService, LocalSettingsService>();
    services.Configure<LocalSettingsOptions>(options => options.LocalSettingsFile = "ExampleSettings.json");
    services.AddSingleton<IProvideLocalizedStrings, ExampleStrings>();
    services.AddLogging(logging => logging.AddFile<RotatingFileLoggerProvider, RotatingFileLoggerOptions>());
}, AppContext.BaseDirectory);

var settings = HostHelper.AppHost.Services.GetRequiredService<ILocalSettingsService>();
await settings.SaveSettingAsync(Constants.AUTO_SHOW_SETTING, true);
Console.WriteLine($"Setting {Constants.AUTO_SHOW_SETTING}: {await settings.ReadSettingAsync<bool>(Constants.AUTO_SHOW_SETTING)}");

// A developer sets feature toggles in the registry, which starts empty here.
FeatureToggles.SetRegistryValue(nameof(FeatureToggles.Feature.ExitOnWindowClose), "true");
Console.WriteLine($"Feature toggle ExitOnWindowClose: {FeatureToggles.Instance.GetFeatureValue(FeatureToggles.Feature.ExitOnWindowClose, forceRegRead: true)}");

Console.WriteLine(ResourceHelper.GetString("Greeting"));

// A simulated device stands in for the audio hardware: it supports headphones, line-out and headsets.
new SimulatedAudioDevice("SimulatedDevice", "{37619B5B-7F6A-40F3-873A-A7776D7217AA}", 0b0011_1000, (int)eAudioJackType.eACX_Headphone).Connect();
var jack = new JackRetaskComm();
Console.WriteLine($"Jack types supported: {await jack.GetSupportedJackTypesBitmapAsync()}");
Console.WriteLine($"Jack type: {await jack.GetJackTypeAsync()}");
await jack.SetJackTypeAsync(eAudioJackType.eACX_Lineout);
Console.WriteLine($"Jack type after setting it to line-out: {await jack.GetJackTypeAsync()}");

/// <summary>
/// The example's own strings, which an app hands to the library.
/// </summary>
internal sealed class ExampleStrings : IProvideLocalizedStrings
{
    private static readonly Dictionary<string, string> Strings = new() { ["Greeting"] = "Hello from the example's strings" };

    public string GetString(string resourceId) => Strings.GetValueOrDefault(resourceId, resourceId);
    public string GetString(string resourceFile, string resourceId) => GetString(resourceId);
    public string GetString(Type type, string resourceId, string resourceFile = "Resources") => GetString(resourceId);
}
