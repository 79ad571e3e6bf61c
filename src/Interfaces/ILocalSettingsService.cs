/*
 * Asynchronous contract to read and save typed settings by key; reads may yield null.
 */
using System.Threading.Tasks;

namespace ElraBex.Interfaces;

public interface ILocalSettingsService
{
    Task<T?> ReadSettingAsync<T>(string key);

    Task SaveSettingAsync<T>(string key, T value);
}
