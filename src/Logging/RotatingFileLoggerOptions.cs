/*
 * File logger options whose file entries are RotatingLogFileOptions and which add an optional
 * MaxFiles limit.
 */
using System.Linq;
using Karambolo.Extensions.Logging.File;

namespace ElraBex.Logging
{
    public class RotatingFileLoggerOptions : FileLoggerOptions, IFileLoggerSettings
    {
        public RotatingFileLoggerOptions() { }

        public RotatingFileLoggerOptions(RotatingFileLoggerOptions other) : base(other)
        {
            MaxFiles = other.MaxFiles;
            if (other.Files is not null)
                Files = other.Files.Select(file => new RotatingLogFileOptions(file)).ToArray();

            // Clearing the base list leaves the hiding Files property as the only list, and the
            // explicit IFileLoggerSettings.Files member hands that list to the logging library.
            base.Files = null;
        }

        public new RotatingLogFileOptions[] Files { get; set; }
        ILogFileSettings[] IFileLoggerSettings.Files => Files;
        public int? MaxFiles { get; set; }
    }
}
