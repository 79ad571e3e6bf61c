/*
 * An options object holding the path of the local settings file.
 */
namespace ElraBex.Models
{
    public class LocalSettingsOptions
    {
        public string LocalSettingsFile { get; set; }
    }
}
