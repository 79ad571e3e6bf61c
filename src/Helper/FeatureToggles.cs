/*
 * Holds process-wide feature toggles as string values keyed by the Feature enum, loaded from a
 * per-user registry key when the lazily created singleton is first built. Callers read them with
 * IsFeatureEnabled or GetFeatureValue, and the latter can re-read one value from the registry into
 * the cache. SetPropertyFromFeatureToggle pushes a toggle into an enum property and writes an
 * "Acknowledged" flag back. ResetEnabledFeatures stops all later registry reads, drops the
 * singleton and seeds a fresh one from a supplied dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace ElraBex.Helper;

public sealed class FeatureToggles : INotifyPropertyChanged, IDisposable {
    public enum Feature {
        FakeCohen,
        FakeMicBoost,
        FakeSpeakerConfig,
        FakeEmptyFormat,
        LogLevel,
        DisableMuteUnmute,
        ExitOnWindowClose,
        FakeOrientation,
        FakeDisplayOrientation,
        FakeContortion,
        FakeVoipApps,
        SubscriberIpAddress,
        NotifyAngleChanges,
        SourceFromUdpPort,
        UseCaseIniPath,
        AllAppsAreVoipApps,
        PretendCirrusApo,
        IgnoreUserSession
    }

    /// <summary>
    /// Cleared by Dispose, so the next Instance access builds a new object.
    /// </summary>
    private static FeatureToggles? _instance;
    private const string FEATURE_TOGGLE_REG_KEY = @"SOFTWARE\MitaRix\PELLAVIA\FeatureToggles";

    public static FeatureToggles Instance {
        get => _instance ??= new FeatureToggles();
    }

    private bool _isDebug;
    public bool IsDebug {
        get => _isDebug;
        set {
            _isDebug = value;
            OnPropertyChanged();
        }
    }
    public Dictionary<Feature, string?> EnabledFeatures { get; } = new();

    /// <summary>
    /// Registry loading is skipped once ResetEnabledFeatures has cleared ShouldReadReg, leaving the
    /// dictionary empty.
    /// </summary>
    private FeatureToggles() {
        if (ShouldReadReg) {
            InitializeStaticFeatures();
        }
    }

    /// <summary>
    /// Missing entries, null and anything other than a case-insensitive "true" or "false" all yield
    /// false.
    /// </summary>
    public bool IsFeatureEnabled(Feature feature) {
        bool.TryParse(EnabledFeatures.GetValueOrDefault(feature), out var isEnabled);
        return isEnabled;
    }

    private void InitializeStaticFeatures() {
        using var featureTogglesKey = Registry.CurrentUser.OpenSubKey(FEATURE_TOGGLE_REG_KEY);

        if (featureTogglesKey == null) {
            return;
        }

        // Value names that do not parse as a Feature are skipped, and values that are not strings
        // are stored as null entries.
        foreach (string regFeature in featureTogglesKey.GetValueNames()) {
            if (!Enum.TryParse<Feature>(regFeature, out var key))
                continue;

            EnabledFeatures[key] = featureTogglesKey.GetValue(regFeature) as string;
        }
    }

    public string? GetFeatureValue(Feature feature, bool forceRegRead = false) {
        // A missing key or non-string value returns null without touching the cached entry, so the
        // cache can still hold an older value. Without forceRegRead only the cache is read.
        if (forceRegRead && ShouldReadReg) {
            using var featureTogglesKey = Registry.CurrentUser.OpenSubKey(FEATURE_TOGGLE_REG_KEY);
            var featureValue = featureTogglesKey?.GetValue(feature.ToString()) as string;
            if (featureValue == null) {
                return null;
            }

            EnabledFeatures[feature] = featureValue;
        }

        return EnabledFeatures.GetValueOrDefault(feature);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null) {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public static void SetRegistryValue(string name, object value) {
        using var featureTogglesKey = Registry.CurrentUser.CreateSubKey(FEATURE_TOGGLE_REG_KEY, RegistryKeyPermissionCheck.ReadWriteSubTree);
        featureTogglesKey.SetValue(name, value);
    }

    /// <summary>
    /// Returns true only when the property was changed. A valid value equal to the current one
    /// returns false and writes nothing.
    /// </summary>
    public static bool SetPropertyFromFeatureToggle<TEnum>(PropertyAccessor<TEnum> property, Feature feature) where TEnum : struct, Enum {
        var registryKeyToggleName = feature.ToString();
        var value = Instance.GetFeatureValue(feature, forceRegRead: true);
        LogHelper.Logger.LogInformation("feature toggle {f} value {v}", feature, value);

        TEnum enumValue;

        if (Enum.TryParse(value, ignoreCase: true, out TEnum toggleValue)) {
            if (toggleValue.Equals(property.Get())) {
                // Already set
                return false;
            }

            LogHelper.Logger.LogInformation("{s} changed to: {value}", registryKeyToggleName, toggleValue);

            enumValue = toggleValue;
        }
        else {
            // An invalid or missing value advances to the next member, wrapping around. With
            // members A, B, C and current C: 2 + 1 = 3, 3 % 3 = 0, giving A. If the current value
            // is not a member, IndexOf gives -1, so the first member is picked.
            var enumValues = Enum.GetValues<TEnum>();
            var nextPosition = Array.IndexOf(enumValues, property.Get()) + 1;
            var nextOption = enumValues[nextPosition % enumValues.Length];

            LogHelper.Logger.LogInformation("{s} key set to {s} which is not a valid value.  Using Random data {nextOption}", registryKeyToggleName, value, nextOption);
            enumValue = nextOption;
        }

        property.Set(enumValue);
        // A bool passed to SetValue is stored as a string value.
        SetRegistryValue(registryKeyToggleName + "Acknowledged", true);
        return true;
    }

    public static void LogFeatureToggles(ILogger logger) {
        var togglesValues = Instance.EnabledFeatures.Select(feature => $"{feature.Key}: {feature.Value}");
        var newLine = Environment.NewLine;
        logger.LogInformation("*** Feature toggles:{nl}{toggles}", newLine, string.Join(newLine, togglesValues));
    }

    /// <summary>
    /// Only the static reference is dropped. Holders of the old object can keep using it.
    /// </summary>
    public void Dispose() {
        _instance = null;
    }

    public static void ResetEnabledFeatures(Dictionary<Feature, string?>? enabledFeatures = null) {
        ShouldReadReg = false;
        // If no instance existed yet, Instance creates an empty one just to dispose it. The next
        // line then builds the instance that is seeded.
        Instance.Dispose();

        var instanceFeatures = Instance.EnabledFeatures;
        instanceFeatures.Clear();
        if (enabledFeatures == null)
            return;

        // Entries are copied one by one, so later changes to the caller's dictionary do not reach
        // the toggles.
        foreach (var (feature, isEnabled) in enabledFeatures) {
            instanceFeatures[feature] = isEnabled;
        }
    }

    /// <summary>
    /// Only ResetEnabledFeatures sets this, to false, and nothing here sets it back.
    /// </summary>
    private static bool ShouldReadReg { get; set; } = true;
}
